namespace SharedLicensing
{
    /// <summary>
    /// The licence server's answer.
    /// </summary>
    public enum QueryResult
    {
        Ok,
        Ok2,
        Ok3,
        Ok4,
        Ok5,
        Error0,
        Error1,
        Error2,
        Error3,
        Error4,
        Error6,
        Error7
    }
}
