public static class ShipCommunications
{
    // Saved as int per mission (MissionStatus<i>); 0 is the state of a new campaign.
    public enum MissionStatus
    {
        Incomplete,
        Success,
        Failed
    }
}
