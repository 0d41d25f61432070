namespace QUALARA.Configuration.App.Sections.MDB
{
    public enum ReaderLevelType
    {
        Level1,
        Level2,
        Level3,
        Level3Exp
    }
}
