using Peltezo.Naturdata.Domain.Commands;

namespace Peltezo.Naturdata.Domain.CommandBus
{
    /// <summary>
    /// Used to publish a command to be handled by a ICommandHandler.
    /// </summary>
    public interface ICommandSender
    {
        void SendBatch(params CommandBase[] commands);
        void Send<T>(T command) where T : CommandBase;
    }
}
