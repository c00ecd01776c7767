using System.Collections.Generic;

namespace MetaGame
{
    /// <summary>
    /// Kinds of currency; this game has none of its own (the template store keeps the coins).
    /// </summary>
    public enum CurrencyId
    {
    }

    /// <summary>
    /// Kinds of upgrade; this game has none.
    /// </summary>
    public enum UpgradeId
    {
    }

    public enum Key
    {
        InitialLevelScore,
        NextLevelScoreIncrement,
    }

    /// <summary>
    /// Tuning values by key; a key never set reads 0.
    /// </summary>
    public class Tuning
    {
        private readonly Dictionary<Key, float> values = new Dictionary<Key, float>();

        public float this[Key key]
        {
            get { return values.TryGetValue(key, out var value) ? value : 0f; }
            set { values[key] = value; }
        }
    }

    /// <summary>
    /// The player's meta-game profile; this game keeps none.
    /// </summary>
    public class ProfileManager
    {
    }
}
