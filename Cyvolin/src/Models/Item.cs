/*
 * A plain string ID, text and description, with no logic.
 */
namespace Cyvolin.Models
{
    public class Item
    {

        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
    }
}
