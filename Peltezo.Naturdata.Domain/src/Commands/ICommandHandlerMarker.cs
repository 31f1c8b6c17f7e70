namespace Peltezo.Naturdata.Domain.Commands
{
    /// <summary>
    /// Marker of every command handler (the bus and the handler installer look handlers up by it).
    /// </summary>
    public interface ICommandHandler
    {
    }
}
