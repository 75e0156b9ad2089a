namespace FENLEVIA
{
    /// <summary>
    /// Data saved as JSON in PlayerPrefs. DefaultCheck fills fields that the loaded save lacks
    /// from the given default record.
    /// </summary>
    public interface ISaveData
    {
        void DefaultCheck(ISaveData defaultData);
    }
}
