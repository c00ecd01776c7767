namespace DallaVo
{
    /// <summary>
    /// Lets a manager drive managed objects of any owner type.
    /// </summary>
    internal interface IManagedObject
    {
        void Attach(Manager owner);
        void Detach();
    }

    /// <summary>
    /// Object whose lifetime is owned by a manager of type TManager: OnInitialise when the manager registers it,
    /// OnShutdown when the manager releases it or shuts down.
    /// </summary>
    public abstract class ManagedObject<TManager> : IManagedObject where TManager : Manager
    {
        protected TManager Manager { get; private set; }

        public virtual void OnInitialise(TManager ownerManager)
        {
            Manager = ownerManager;
        }

        public virtual void OnShutdown() { }

        void IManagedObject.Attach(Manager owner)
        {
            OnInitialise((TManager)owner);
        }

        void IManagedObject.Detach()
        {
            OnShutdown();
        }
    }
}
