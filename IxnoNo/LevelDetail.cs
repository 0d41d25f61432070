using System.Linq;

namespace IxnoNo
{
    /// <summary>
    /// A level detail (table) of a level (settings.tbl_level_details)
    /// </summary>
    public class LevelDetail
    {
        public int Id { get; set; }
        public int LevelId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ColorString { get; set; }
        public int SortId { get; set; }
        public int[] Users { get; set; }

        /// <summary>Sum of the open orders of the table</summary>
        public float UnpaidDetail { get; set; }

        /// <summary>Caption of the table's tile and of its order: the table's name</summary>
        public string Caption => Name;
        public string Num_caption { get; set; }
        public string AlertMessage { get; set; }

        /// <summary>
        /// Visibility of the alert in the WPF client; kept as object so the model needs no WPF assembly
        /// </summary>
        public object ShowAlert { get; set; }

        /// <summary>
        /// Is the table one of the user's tables
        /// </summary>
        public bool IsUserLevelDetail(int userId)
        {
            return Users != null && Users.Contains(userId);
        }
    }
}
