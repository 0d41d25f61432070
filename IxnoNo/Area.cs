namespace IxnoNo
{
    /// <summary>
    /// An area (kitchen, bar) the categories of one mode belong to (settings.tbl_areas)
    /// </summary>
    public class Area
    {
        public int AreaId { get; set; }
        public string AreaName { get; set; }
        public int AreaMode { get; set; }
        public string DeviceId { get; set; }
    }
}
