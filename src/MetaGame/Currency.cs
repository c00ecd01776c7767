/*
 * Pairs a CurrencyId, fixed at construction, with an amount that callers may change.
 */
#region Using Statements
#endregion

namespace MetaGame
{
    public class Currency
    {
        public Currency(CurrencyId currencyId, long amount)
	    {
			Id = currencyId;
		    Amount = amount;
	    }

        public CurrencyId Id { get; private set; }
        public long Amount { get; set; }
    }
}
