namespace FENLEVIA
{
    public static class SaveHelper
    {
        /// <summary>
        /// A field that loaded as null takes the default record's value.
        /// </summary>
        public static void CheckNullData<T>(ref T data, T defaultData) where T : class
        {
            if (data == null)
                data = defaultData;
        }
    }
}
