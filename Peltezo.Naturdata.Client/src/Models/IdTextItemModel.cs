/*
 * A plain pair of a numeric id and its display text, with no change notification.
 */
namespace Peltezo.Naturdata.Client.Models
{
    public class IdTextItemModel
    {
        public int Id { get; set; }
        public string Text { get; set; }
    }
}
