// Part of the small working replacement for StrangeIoC: commands, the command binder and the signal command binder.
using System;
using System.Collections.Generic;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.signal.api;

namespace strange.extensions.command.impl
{
    public class Command : ICommand
    {
        [Inject]
        public ICommandBinder commandBinder { get; set; }

        [Inject]
        public IInjectionBinder injectionBinder { get; set; }

        public object data { get; set; }
        public bool cancelled { get; set; }
        public bool retain { get; set; }
        public int sequenceId { get; set; }

        public virtual void Execute()
        {
            throw new InvalidOperationException("Command " + GetType().FullName + " must override Execute.");
        }

        /// <summary>Keeps the command alive after Execute until it calls Release.</summary>
        public virtual void Retain()
        {
            retain = true;
        }

        public virtual void Release()
        {
            retain = false;
            if (commandBinder != null)
            {
                commandBinder.ReleaseCommand(this);
            }
        }

        /// <summary>Stops the sequence this command is in.</summary>
        public virtual void Fail()
        {
            if (commandBinder != null)
            {
                commandBinder.Stop(this);
            }
        }

        public virtual void Cancel()
        {
            cancelled = true;
        }
    }

    public class CommandBinding : ICommandBinding
    {
        internal readonly List<Type> commands = new List<Type>();

        public object key { get; private set; }
        public bool isOneOff { get; private set; }
        public bool isSequence { get; private set; }

        public CommandBinding(object key)
        {
            this.key = key;
        }

        public ICommandBinding To<T>()
        {
            return To(typeof(T));
        }

        public ICommandBinding To(Type commandType)
        {
            if (!typeof(ICommand).IsAssignableFrom(commandType))
            {
                throw new InjectionException("CommandBinding: " + commandType.FullName + " is not a command.");
            }
            commands.Add(commandType);
            return this;
        }

        public ICommandBinding Once()
        {
            isOneOff = true;
            return this;
        }

        public ICommandBinding InParallel()
        {
            isSequence = false;
            return this;
        }

        public ICommandBinding InSequence()
        {
            isSequence = true;
            return this;
        }

        public ICommandBinding Pooled()
        {
            // Nothing is pooled, and CommandBinder creates new commands on each run, unlike
            // StrangeIoC, which reuses pooled command instances.
            return this;
        }
    }

    /// <summary>Runs the commands bound to a key: each run creates new commands, injects and executes them.</summary>
    public class CommandBinder : ICommandBinder
    {
        private class Sequence
        {
            public int id;
            public List<Type> commands;
            public int index = -1;
            public bool stopped;
            public List<Type> payloadTypes;
            public object[] payload;
            public object data;
        }

        private readonly Dictionary<object, CommandBinding> bindings = new Dictionary<object, CommandBinding>();
        private readonly HashSet<ICommand> active = new HashSet<ICommand>();
        private readonly Dictionary<ICommand, Sequence> sequenceOf = new Dictionary<ICommand, Sequence>();
        private int nextSequenceId;

        [Inject]
        public IInjectionBinder injectionBinder { get; set; }

        /// <summary>Commands that were retained and not released yet.</summary>
        public int activeCommandCount { get { return active.Count; } }

        public ICommandBinding Bind<T>()
        {
            return Bind(typeof(T));
        }

        /// <summary>Binding a key that is bound already adds to its binding.</summary>
        public virtual ICommandBinding Bind(object key)
        {
            CommandBinding binding;
            if (!bindings.TryGetValue(key, out binding))
            {
                binding = new CommandBinding(key);
                bindings[key] = binding;
            }
            return binding;
        }

        public void Unbind<T>()
        {
            Unbind(typeof(T));
        }

        public virtual void Unbind(object key)
        {
            bindings.Remove(key);
        }

        public ICommandBinding GetBinding<T>()
        {
            return GetBinding(typeof(T));
        }

        public ICommandBinding GetBinding(object key)
        {
            CommandBinding binding;
            return key != null && bindings.TryGetValue(key, out binding) ? binding : null;
        }

        public void ReactTo(object trigger)
        {
            ReactTo(trigger, null);
        }

        public virtual void ReactTo(object trigger, object data)
        {
            Run(GetBinding(trigger) as CommandBinding, null, null, data);
        }

        /// <summary>Runs a binding's commands; the payload values are injectable by their types while each is created.</summary>
        protected void Run(CommandBinding binding, List<Type> payloadTypes, object[] payload, object data)
        {
            if (binding == null || binding.commands.Count == 0)
            {
                return;
            }
            if (binding.isOneOff)
            {
                Unbind(binding.key);
            }
            Type[] commands = binding.commands.ToArray();
            if (binding.isSequence)
            {
                Sequence seq = new Sequence
                {
                    id = ++nextSequenceId,
                    commands = new List<Type>(commands),
                    payloadTypes = payloadTypes,
                    payload = payload,
                    data = data
                };
                Next(seq);
                return;
            }
            foreach (Type type in commands)
            {
                Execute(type, payloadTypes, payload, data, null);
            }
        }

        private void Next(Sequence seq)
        {
            seq.index++;
            if (seq.stopped || seq.index >= seq.commands.Count)
            {
                return;
            }
            Execute(seq.commands[seq.index], seq.payloadTypes, seq.payload, seq.data, seq);
        }

        private void Execute(Type type, List<Type> payloadTypes, object[] payload, object data, Sequence seq)
        {
            ICommand command = Create(type, payloadTypes, payload);
            command.data = data;
            active.Add(command);
            if (seq != null)
            {
                command.sequenceId = seq.id;
                sequenceOf[command] = seq;
            }
            try
            {
                command.Execute();
            }
            catch
            {
                active.Remove(command);
                sequenceOf.Remove(command);
                throw;
            }
            if (!command.retain)
            {
                ReleaseCommand(command);
            }
        }

        private ICommand Create(Type type, List<Type> payloadTypes, object[] payload)
        {
            if (injectionBinder == null)
            {
                throw new InjectionException("CommandBinder: no injectionBinder to create " + type.FullName + " with.");
            }
            InjectionBinder binder = (InjectionBinder)injectionBinder;
            List<IInjectionBinding> temporary = new List<IInjectionBinding>();
            try
            {
                temporary.Add(binder.Bind<ICommandBinder>().ToValue(this).ToInject(false));
                temporary.Add(binder.Bind<IInjectionBinder>().ToValue(binder).ToInject(false));
                if (payload != null && payloadTypes != null)
                {
                    HashSet<Type> bound = new HashSet<Type>();
                    for (int i = 0; i < payloadTypes.Count; i++)
                    {
                        if (!bound.Add(payloadTypes[i]))
                        {
                            throw new InjectionException("CommandBinder: the signal for " + type.FullName
                                + " has two payloads of type " + payloadTypes[i].FullName + "; a command can't tell them apart.");
                        }
                        object value = i < payload.Length ? payload[i] : null;
                        temporary.Add(binder.Bind(payloadTypes[i]).ToValue(value).ToInject(false));
                    }
                    for (int i = 0; i < payloadTypes.Count && i < payload.Length; i++)
                    {
                        if (payload[i] != null && bound.Add(payload[i].GetType()))
                        {
                            temporary.Add(binder.Bind(payload[i].GetType()).ToValue(payload[i]).ToInject(false));
                        }
                    }
                }
                return (ICommand)binder.injector.Instantiate(type);
            }
            finally
            {
                foreach (IInjectionBinding b in temporary)
                {
                    binder.Remove((InjectionBinding)b);
                }
            }
        }

        public virtual void ReleaseCommand(ICommand command)
        {
            if (!active.Remove(command))
            {
                return;
            }
            Sequence seq;
            if (sequenceOf.TryGetValue(command, out seq))
            {
                sequenceOf.Remove(command);
                if (command.cancelled)
                {
                    seq.stopped = true;
                }
                Next(seq);
            }
        }

        public virtual void Stop(object key)
        {
            ICommand command = key as ICommand;
            Sequence seq;
            if (command != null && sequenceOf.TryGetValue(command, out seq))
            {
                seq.stopped = true;
                sequenceOf.Remove(command);
            }
            if (command != null)
            {
                active.Remove(command);
            }
        }
    }

    /// <summary>
    /// Binds signals to commands: binding a signal binds it as a singleton in the injection binder (if it isn't bound)
    /// and listens to it, so each dispatch runs the bound commands with the payload injectable by type.
    /// </summary>
    public class SignalCommandBinder : CommandBinder
    {
        private readonly Dictionary<IBaseSignal, Type> hooked = new Dictionary<IBaseSignal, Type>();

        public override ICommandBinding Bind(object key)
        {
            Type signalType = key as Type;
            if (signalType != null && typeof(IBaseSignal).IsAssignableFrom(signalType))
            {
                if (injectionBinder == null)
                {
                    throw new InjectionException("SignalCommandBinder: no injectionBinder to bind " + signalType.FullName + " in.");
                }
                if (injectionBinder.GetBinding(signalType) == null)
                {
                    injectionBinder.Bind(signalType).ToSingleton();
                }
                IBaseSignal signal = (IBaseSignal)injectionBinder.GetInstance(signalType);
                if (!hooked.ContainsKey(signal))
                {
                    hooked[signal] = signalType;
                    signal.AddListener(OnSignal);
                }
            }
            return base.Bind(key);
        }

        private void OnSignal(IBaseSignal signal, object[] args)
        {
            Type key;
            if (hooked.TryGetValue(signal, out key))
            {
                Run(GetBinding(key) as CommandBinding, signal.GetTypes(), args, null);
            }
        }

        /// <summary>A signal as trigger runs its commands with data as its payload (an object[] or one value).</summary>
        public override void ReactTo(object trigger, object data)
        {
            IBaseSignal signal = trigger as IBaseSignal;
            if (signal == null)
            {
                base.ReactTo(trigger, data);
                return;
            }
            Type key;
            if (!hooked.TryGetValue(signal, out key))
            {
                key = signal.GetType();
            }
            object[] args = data as object[] ?? (data == null ? new object[0] : new object[] { data });
            Run(GetBinding(key) as CommandBinding, signal.GetTypes(), args, null);
        }
    }
}
