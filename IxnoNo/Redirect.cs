namespace IxnoNo
{
    /// <summary>
    /// A named link of the office pages (settings.tbl_redirects)
    /// </summary>
    public class Redirect
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
    }
}
