/*
 * Extends SoldProduct with a level detail id and name, and a receipt string that defaults to
 * empty.
 */
using IxnoNo;

namespace PrisaLor.Model
{
    public class SoldWrapper : SoldProduct
    {
        public int LeveDetailId { get; set; }
        public string LevelDetailName { get; set; }
        public string Receipt { get; set; } = "";
    }
}
