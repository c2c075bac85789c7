namespace VALVOLIX.Agent.Plus
{
    using System;

    /// <summary>
    /// Notifier is a settable property, so assigning it replaces any earlier callback instead of
    /// adding another.
    /// </summary>
    public interface IKavEventLogWatcher
    {
        Action Notifier { get; set; }

        void ChangeState(bool state);

        void Init();
    }
}
