/*
 * Collects custom events and purchase transactions from derived game code and sends each one to
 * every IAnalyticsController implementation found by reflection. OnRegister acquires the
 * ExecutionManager. OnInitialise creates the caches, reads the player ID and starts an
 * asynchronous Firebase instance ID token request. The first Activate creates, sets up and
 * activates the controllers. Anything logged while not activated is cached and replayed on the
 * next Activate, events first and then transactions.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Firebase.InstanceId;
using DallaVo.Execution;
using DallaVo.Helper;
using UnityEngine;
#endregion

namespace DallaVo.Analytics
{
    public abstract class AnalyticsManager : Manager
    {
        #region Statics
        [DebugLogging.Category]
        public static readonly string LogCategory = typeof(AnalyticsManager).FullName;
        /// <summary>
        /// GameAnalyticsController switches on the Progression, Design and Debug names;
        /// Monetisation has no case there, so that controller ignores events logged under it.
        /// </summary>
        public const string MonetisationEventName = "Monetisation";
        public const string ProgressionEventName = "Progression";
        public const string DesignEventName = "Design";
        public const string DebugEventName = "Debug";

        /// <summary>
        /// GameAnalyticsController reads these keys. First, Second and Third name progression
        /// levels, and Score must be a boxed int. Status must be a GAProgressionStatus member name.
        /// Value is a float for design events or the message for debug events.
        /// </summary>
        public const string FirstParameterKey = "First";
        public const string SecondParameterKey = "Second";
        public const string ThirdParameterKey = "Third";
        public const string ScoreParameterKey = "Score";
        public const string StatusParameterKey = "Status";
        public const string ValueParameterKey = "Value";
        #endregion

	    #region Types
	    /// <summary>
	    /// Holds the arguments of a LogTransaction call made before activation so
	    /// SendCachedTransactions can replay them unchanged.
	    /// </summary>
	    private class Transaction
	    {
		    public Transaction(
			    string productId,
			    decimal price,
			    string currency,
			    string transactionId = null,
			    string payload = null)
		    {
			    ProductId = productId;
			    Price = price;
			    Currency = currency;
			    TransactionId = transactionId;
			    Payload = payload;
		    }

		    public readonly string ProductId;
		    public readonly decimal Price;
		    public readonly string Currency;
		    public readonly string TransactionId;
		    public readonly string Payload;
	    }

        /// <summary>
        /// Holds a custom event logged before activation; Data keeps a reference to the caller's
        /// dictionary, so any change made to it before replay is what the controllers receive.
        /// </summary>
        private class Event
        {
            public Event(string eventName, Dictionary<string, object> eventData)
            {
                Name = eventName;
                Data = eventData;
            }

            public readonly string Name;
            public readonly Dictionary<string, object> Data;
        }
        #endregion

        #region Fields/Properties
        /// <summary>
        /// Property exposing the execution manager.
        /// </summary>
        public ExecutionManager ExecutionManager { get; private set; }

		/// <summary>
		/// List of analytics controllers to be used for event submission.
		/// </summary>
		private List<IAnalyticsController> analyticsControllers;

        /// <summary>
        /// Flag for indicating analytics are activated.
        /// </summary>
        private bool activated;

		/// <summary>
		/// List of transactions that have been fired before analytics have been activated.
		/// </summary>
		private List<Transaction> cachedTransactions;

		/// <summary>
		/// List of events that have been fired before analytics have been activated.
		/// </summary>
		private List<Event> cachedEvents;

        /// <summary>
        /// Cache of player ID.
        /// </summary>
        private string playerId;

        /// <summary>
        /// Flag for indicating controllers are initialised.
        /// </summary>
        private bool initialised;

        /// <summary>
        /// String storing the instance ID token if retrieved.
        /// </summary>
        private string instanceIdToken;

        /// <summary>
        /// Debug option: assigning an address to this property emails the stored instance ID token,
        /// which stays null until the token request in OnInitialise has succeeded and its queued
        /// assignment has run.
        /// </summary>
        [DebugManager.Option("Analytics Manager/Email Instance ID Token", DebugManager.OptionFlag.HideValue | DebugManager.OptionFlag.CloseWhenPressed)]
        protected string instanceIdEmail
        {
            set
            {
                EmailHelper.SendEmail(value, "Firebase Instance ID Token", instanceIdToken);
            }
        }

        /// <summary>
        /// Reference to the debug manager.
        /// </summary>
       private DebugManager debugManager;

        /// <summary>
        ///     Property determining the time allowed to pass without interaction before a new session is started.
        /// </summary>
        protected abstract int SessionTimeout { get; }

        /// <summary>
        ///     Query which will return the players ID for use in tracking.
        /// </summary>
	    protected abstract string GetPlayerId();

        /// <summary>
        /// Query which will add any common parameters between events to the specified event data.
        /// </summary>
        protected abstract void AddCommonParameters(Dictionary<string, object> eventData);
	    #endregion

		#region Lifetime
        protected override void OnRegister()
        {
            base.OnRegister();
            ExecutionManager = Initialiser.AcquireManager<ExecutionManager>();
        }

        protected override void OnInitialise()
		{
			base.OnInitialise();
			// The caches are created here, so logging while inactive relies on OnInitialise having
			// run first.
			cachedTransactions = new List<Transaction>();
			cachedEvents = new List<Event>();

            // Store player id
            playerId = GetPlayerId();

            // Fetch instance ID token
            FirebaseInstanceId.DefaultInstance.GetTokenAsync().ContinueWith(task =>
            {
                // A cancelled or failed token request leaves instanceIdToken null; nothing is
                // retried.
                if (task.IsCanceled || task.IsFaulted || !task.IsCompleted)
                {
                    return;
                }

                // The token is stored through ExecutionManager.EnqueueExecution rather than
                // assigned directly inside the task continuation.
                ExecutionManager.EnqueueExecution(() =>
                {
                    this.instanceIdToken = task.Result;
                });
            });
        }

        protected override void OnShutdown()
        {
            base.OnShutdown();
        }
        #endregion

        #region Implementation
        /// <summary>
        /// Calls while already activated do nothing. The first call builds and activates the
        /// controllers via InitialiseControllers, and calls after Deactivate reactivate the
        /// existing ones. In both cases the caches are flushed afterwards.
        /// </summary>
        public void Activate()
        {
            if (!activated)
            {

                // Initialise if required
                if (initialised)
                {
                    foreach (var controller in analyticsControllers)
                    {
                        controller.Activate();
                    }
                }
                else
                {
                    InitialiseControllers(playerId);
                }

                // Send cached events and transactions
                SendCachedEvents();
                // All cached events are sent before any cached transaction, so their original
                // interleaving is not kept.
                SendCachedTransactions();
                activated = true;
            }
        }

        public void Deactivate()
        {
            // Before the first Activate nothing has been created, so this does nothing; after it,
            // later logging is cached until Activate is called again.
            if (initialised && activated)
            {

                foreach (var controller in analyticsControllers)
                {
                    controller.Deactivate();
                }
                activated = false;
            }
        }

        /// <summary>
        /// analyticsControllers exists only after InitialiseControllers has run, so a call from a
        /// derived class needs a prior Activate; every controller receives the same ID.
        /// </summary>
        protected void UpdatePlayerId(string playerId)
        {
	        foreach (var controller in analyticsControllers)
	        {
		        controller.SetPlayerId(playerId);
	        }
        }

        /// <summary>
        /// Runs once, from the first Activate, and receives the player ID cached in OnInitialise
        /// rather than calling GetPlayerId again.
        /// </summary>
        private void InitialiseControllers(string playerId)
        {
			analyticsControllers = new List<IAnalyticsController>();

			// Discover available controllers
			var controllerInterface = typeof(IAnalyticsController);
	        // Only the assembly that declares IAnalyticsController is scanned; implementations in
	        // other assemblies are not found.
	        var types = controllerInterface.Assembly.GetTypes();
			foreach (var type in types)
			{
				// Skips unrelated and abstract types, which also excludes the interface itself;
				// each remaining type needs a public parameterless constructor for
				// Activator.CreateInstance.
				if (!controllerInterface.IsAssignableFrom(type) || type.IsAbstract)
				{
                    continue;
                }

				// Create and append
				analyticsControllers.Add((IAnalyticsController)Activator.CreateInstance(type));
		    }

            // Setup all controllers (required before set player id)
            foreach (var controller in analyticsControllers)
			{
                controller.SetupController(this, SessionTimeout);
            }

	        UpdatePlayerId(playerId);

			// Activate
			foreach (var controller in analyticsControllers)
            {
				controller.Activate();
            }

			initialised = true;
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Each cached event goes to every controller with the same dictionary instance, in the
		/// order it was logged.
		/// </summary>
		private void SendCachedEvents()
		{
			foreach (var cachedEvent in cachedEvents)
			{
				foreach (var controller in analyticsControllers)
				{
					controller.LogCustomEvent(cachedEvent.Name, cachedEvent.Data);
				}
			}

			// Cleared after replay so a later Activate following Deactivate does not send the same
			// events again.
			cachedEvents.Clear();
		}

		private void SendCachedTransactions()
		{
			foreach (var cachedTransaction in cachedTransactions)
			{
				foreach (var controller in analyticsControllers)
				{
					controller.LogTransaction(
						cachedTransaction.ProductId,
						cachedTransaction.Price,
						cachedTransaction.Currency,
						cachedTransaction.TransactionId,
						cachedTransaction.Payload);
				}
			}

			cachedTransactions.Clear();
		}
		#endregion

		#region Logging
        /// <summary>
        /// A null eventData becomes a new empty dictionary. Common parameters are written into the
        /// caller's own dictionary at log time, so a cached event carries the values from when it
        /// was logged.
        /// </summary>
        protected void LogCustomEvent(string eventName, Dictionary<string, object> eventData = null, bool addCommonParameters = true)
		{
            if (eventData == null)
            {
                eventData = new Dictionary<string, object>();
            }

            if (addCommonParameters)
            {
                AddCommonParameters(eventData);
            }

			if (activated)
			{
				foreach (var controller in analyticsControllers)
				{
					controller.LogCustomEvent(eventName, eventData);
				}
			}
			else
			{
                cachedEvents.Add(new Event(eventName, eventData));
			}
		}

		/// <summary>
		/// Unlike LogCustomEvent, this adds no common parameters; the call is either forwarded to
		/// every controller now or cached whole for the next Activate.
		/// </summary>
		protected void LogTransaction(
			string productId,
			decimal price,
			string currency,
			string transactionId = null,
			string payload = null)
		{
			if (activated)
			{
				foreach (var controller in analyticsControllers)
				{
					controller.LogTransaction(productId, price, currency, transactionId, payload);
				}
			}
			else
			{
				cachedTransactions.Add(new Transaction(productId, price, currency, transactionId, payload));
			}
        }
		#endregion
    }
}
