namespace Peltezo.Naturdata.Domain.Commands
{
    /// <summary>
    /// Used to handle a command.
    /// </summary>
    /// <typeparam name="T">The type of command being handled.</typeparam>
    public interface ICommandHandler<T> : ICommandHandler where T : CommandBase
    {
        void Handle(T command);
    }
}
