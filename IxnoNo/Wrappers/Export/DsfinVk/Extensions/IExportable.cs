namespace IxnoNo.Wrappers.Export.DsfinVk.Extensions
{
    /// <summary>
    /// A row of a DSFinV-K export file; ExportExtensions.ToCsv writes its properties in order, separated by ';'
    /// </summary>
    public interface IExportable
    {
    }
}
