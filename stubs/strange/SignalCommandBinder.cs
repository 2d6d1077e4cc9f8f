// Stands in for StrangeIoC's signal command binder (strange.extensions.command.impl): when a bound signal fires,
// each command of its chain is made (or taken from the pool), injected with the context's bindings and the
// signal's arguments by their declared types, and executed.
using System;
using System.Collections.Generic;
using strange.extensions.command.api;
using strange.extensions.injector;
using strange.extensions.injector.api;
using strange.extensions.signal.impl;

namespace strange.extensions.command.impl
{
    public class CommandBinding : ICommandBinding
    {
        public readonly List<Type> commands = new List<Type>();

        public CommandBinding(Type signalType, BaseSignal signal)
        {
            this.signalType = signalType;
            this.signal = signal;
        }

        public Type signalType { get; private set; }
        public BaseSignal signal { get; private set; }
        public bool isSequence { get; private set; }
        public bool isOneOff { get; private set; }
        public bool isPooled { get; private set; }
        public bool isWeak { get; private set; }

        public ICommandBinding To<T>()
        {
            return To(typeof(T));
        }

        public ICommandBinding To(Type commandType)
        {
            if (!typeof(Command).IsAssignableFrom(commandType))
            {
                throw new InjectionException(commandType.FullName + " is not a Command");
            }
            commands.Add(commandType);
            return this;
        }

        public ICommandBinding InSequence()
        {
            isSequence = true;
            return this;
        }

        public ICommandBinding Once()
        {
            isOneOff = true;
            return this;
        }

        public ICommandBinding Pooled()
        {
            isPooled = true;
            return this;
        }

        public ICommandBinding Weak()
        {
            isWeak = true;
            return this;
        }
    }

    public class SignalCommandBinder : ICommandBinder
    {
        private readonly Dictionary<Type, CommandBinding> _bindings = new Dictionary<Type, CommandBinding>();
        private readonly Dictionary<Type, Stack<Command>> _pools = new Dictionary<Type, Stack<Command>>();

        [Inject]
        public IInjectionBinder injectionBinder { get; set; }

        public ICommandBinding Bind<T>()
        {
            return Bind(typeof(T));
        }

        public ICommandBinding Bind(Type signalType)
        {
            CommandBinding existing;
            if (_bindings.TryGetValue(signalType, out existing) && !existing.isWeak)
            {
                return existing;
            }
            if (injectionBinder.GetBinding(signalType, null) == null)
            {
                injectionBinder.Bind(signalType).ToSingleton();
            }
            var signal = injectionBinder.GetInstance(signalType) as BaseSignal;
            if (signal == null)
            {
                throw new InjectionException(signalType.FullName + " is not a signal");
            }
            var binding = new CommandBinding(signalType, signal);
            _bindings[signalType] = binding;
            signal.AddListener(ReactTo);
            return binding;
        }

        public void Unbind<T>()
        {
            Unbind(typeof(T));
        }

        public void Unbind(object key)
        {
            Type signalType = key as Type ?? key.GetType();
            CommandBinding binding;
            if (_bindings.TryGetValue(signalType, out binding))
            {
                _bindings.Remove(signalType);
                binding.signal.RemoveListener(ReactTo);
            }
        }

        public void ReactTo(BaseSignal signal, object[] args)
        {
            CommandBinding binding;
            if (!_bindings.TryGetValue(signal.GetType(), out binding) || binding.signal != signal)
            {
                return;
            }
            if (binding.isOneOff)
            {
                Unbind(binding.signalType);
            }
            var values = new Dictionary<Type, object>();
            List<Type> types = signal.GetTypes();
            for (int i = 0; i < types.Count; i++)
            {
                if (values.ContainsKey(types[i]))
                {
                    // StrangeIoC throws a SignalException here. This stub throws an
                    // InjectionException, so a catch for SignalException will not see it.
                    throw new InjectionException(binding.signalType.FullName + " has two arguments of type " + types[i].FullName
                        + ": commands cannot tell them apart");
                }
                values[types[i]] = args[i];
            }
            var commands = binding.commands.ToArray();
            if (binding.isSequence)
            {
                RunSequence(binding, commands, 0, values);
            }
            else
            {
                foreach (Type commandType in commands)
                {
                    Run(binding, commandType, values, null);
                }
            }
        }

        // Runs the chain from index on; a retained command continues it from its Release().
        private void RunSequence(CommandBinding binding, Type[] commands, int index, Dictionary<Type, object> values)
        {
            for (int i = index; i < commands.Length; i++)
            {
                int next = i + 1;
                bool running = true;
                bool goOn = false;
                Run(binding, commands[i], values, failed =>
                {
                    if (failed)
                    {
                        return;
                    }
                    if (running)
                    {
                        goOn = true;
                    }
                    else
                    {
                        RunSequence(binding, commands, next, values);
                    }
                });
                running = false;
                if (!goOn)
                {
                    return;
                }
            }
        }

        private void Run(CommandBinding binding, Type commandType, Dictionary<Type, object> values, Action<bool> then)
        {
            Command command;
            Stack<Command> pool;
            if (binding.isPooled && _pools.TryGetValue(commandType, out pool) && pool.Count > 0)
            {
                command = pool.Pop();
            }
            else
            {
                // This stub builds commands with Activator.CreateInstance, so a command needs a
                // parameterless constructor and gets no constructor injection. StrangeIoC gets
                // each command from the injection binder instead.
                command = (Command)Activator.CreateInstance(commandType, true);
            }
            command.injectionBinder = injectionBinder;
            command.commandBinder = this;
            injectionBinder.injector.Inject(command, values);
            command.onDone = done =>
            {
                bool failed = done.failed;
                Recycle(binding, done);
                if (then != null)
                {
                    then(failed);
                }
            };
            command.executing = true;
            try
            {
                command.Execute();
            }
            finally
            {
                command.executing = false;
            }
            if (!command.retain)
            {
                command.Finish();
            }
        }

        private void Recycle(CommandBinding binding, Command command)
        {
            if (!binding.isPooled)
            {
                return;
            }
            Stack<Command> pool;
            if (!_pools.TryGetValue(command.GetType(), out pool))
            {
                pool = new Stack<Command>();
                _pools[command.GetType()] = pool;
            }
            command.Restore();
            pool.Push(command);
        }
    }
}
