namespace OutlookSyncDb.Log
{
    /// <summary>
    /// Die Ereignis-IDs der Protokolleinträge; die auf Fehler endenden werden als Fehler geschrieben.
    /// </summary>
    public enum EventIdType
    {
        DienstGestarted = 1000,
        DienstGestartetInfo = 1001,
        DienstGestopptInfo = 1002,
        LizenzFehler = 2000,
        SynchronisationFehler = 2001
    }
}
