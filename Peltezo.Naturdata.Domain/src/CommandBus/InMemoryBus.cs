using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Castle.Windsor;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.Infrastructure;
using Peltezo.Naturdata.Domain.Kernel;

namespace Peltezo.Naturdata.Domain.CommandBus
{
    /// <summary>
    /// Uses no special ordering in the handling of commands
    /// </summary>
    public class InMemoryBus : ICommandSender
    {
        #region Fields - Static

        private static readonly Dictionary<Type, Type> CachedRouteTypes = new Dictionary<Type, Type>();

        #endregion

        #region Fields

        private readonly IWindsorContainer _container;
        #endregion

        public InMemoryBus(IWindsorContainer container)
        {
            if (container == null)
                throw new ArgumentNullException("container");

            _container = container;
        }

        public void Send<T>(T command)
            where T : CommandBase
        {
            SendBatch(command);
        }

        private static void SendInternal<T>(T command, ICommandHandler commandHandler)
            where T : CommandBase
        {
            if (command == null)
                throw new ArgumentNullException();

            commandHandler.GetType().GetMethod("Handle", new []{command.GetType()}).Invoke(commandHandler, new []{command});
        }

        public void SendBatch(params CommandBase[] commands)
        {
            if (commands == null)
                throw new ArgumentNullException("commands");

            using (var childContainer = _container.Resolve<IChildContainer>())
            using (var uow = childContainer.Resolve<IUnitOfWork>())
            {
                foreach (var command in commands)
                {
                    if (command == null)
                        continue;

                    var type = typeof(ICommandHandler<>).MakeGenericType(command.GetType());
                    var handler = childContainer.Resolve(type) as ICommandHandler;
                    SendInternal(command, handler);
                }
                uow.Complete();
            }
        }

        private static Dictionary<CommandBase, ICommandHandler> GetCommandHandlerRoutes(IChildContainer childContainer, params CommandBase[] commands)
        {
            //initialize the routing table for the given container
            InitializeHandlerTypeRoutes(childContainer);

            Dictionary<CommandBase, ICommandHandler> commandRoutes = new Dictionary<CommandBase, ICommandHandler>();
            var resolvedCommandHandlers = childContainer.ResolveAll<ICommandHandler>();
            foreach (var command in commands)
            {
                //find the type handles the route
                Type handler = CachedRouteTypes[command.GetType()];
                ICommandHandler commandHandler = resolvedCommandHandlers.Where(handler.IsInstanceOfType).First();
                //map each command one by one to a command handler
                commandRoutes[command] = commandHandler;
            }

            return commandRoutes; 
        }

        private static void InitializeHandlerTypeRoutes(IChildContainer container)
        {
            lock (CachedRouteTypes)
            {
                if (CachedRouteTypes.Count > 0)
                    return;

                foreach (object handler in container.ResolveAll(typeof(ICommandHandler<CommandBase>)))
                {
                    //inspect what types a handler handles
                    foreach (var handlerInterface in handler.GetType().GetInterfaces())
                    {
                        //the interface is generic, its argument is not a generic parameter, and the interface type is ICommandHandler
                        if (handlerInterface.IsGenericType
                            && !handlerInterface.GetGenericArguments()[0].IsGenericParameter
                            &&
                            handlerInterface.GetGenericTypeDefinition() == typeof(ICommandHandler<>))
                        {
                            //note: only interfaces implemented directly by the handler type are found here.

                            //we have found a handler, hence add it the chain of handlers that can process a command
                            CachedRouteTypes.Add(handlerInterface.GetGenericArguments()[0], handlerInterface);
                        }
                    }
                }
            }
        }
    }
}
