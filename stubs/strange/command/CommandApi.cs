// Part of the small working replacement for StrangeIoC: the command interfaces.
using System;

namespace strange.extensions.command.api
{
    public interface ICommand
    {
        void Execute();
        void Retain();
        void Release();
        void Fail();
        void Cancel();
        bool retain { get; }
        bool cancelled { get; set; }
        object data { get; set; }
        int sequenceId { get; set; }
    }

    public interface ICommandBinding
    {
        object key { get; }
        bool isOneOff { get; }
        bool isSequence { get; }

        ICommandBinding To<T>();
        ICommandBinding To(Type commandType);
        ICommandBinding Once();
        ICommandBinding InParallel();
        ICommandBinding InSequence();
        ICommandBinding Pooled();
    }

    public interface ICommandBinder
    {
        ICommandBinding Bind<T>();
        ICommandBinding Bind(object key);
        void Unbind<T>();
        void Unbind(object key);
        ICommandBinding GetBinding<T>();
        ICommandBinding GetBinding(object key);

        /// <summary>Runs the commands bound to the trigger (a signal instance, a signal type or any key).</summary>
        void ReactTo(object trigger);
        void ReactTo(object trigger, object data);

        /// <summary>Called by a command when it is done (Release); a sequence then goes on.</summary>
        void ReleaseCommand(ICommand command);

        /// <summary>Stops the sequence that the command belongs to (Fail).</summary>
        void Stop(object key);
    }
}
