/*
 * Exposes an integer identifier and an integer selected value, both read-only.
 */
namespace Peltezo.Naturdata.Client.Infrastructure
{
    public interface ITriggerable
    {
        int Identifier { get; }

        int SelectedValue { get; }
    }
}
