using System.Collections.Generic;

namespace IxnoNo
{
    /// <summary>
    /// What a logged in user works on: user, level, table, category, customer and the open cart
    /// </summary>
    public class ActiveSessionModel
    {
        public string SessionId { get; set; }
        public User ActiveUser { get; set; }
        public Level ActiveLevel { get; set; }
        public LevelDetail ActiveLevelDetail { get; set; }
        public Category ActiveCategory { get; set; }
        public Customer ActiveCustomer { get; set; }
        public List<Category> AllCategories { get; set; }
        public List<CompositeOrderItem> ShoppingCart { get; set; } = new List<CompositeOrderItem>();
    }
}
