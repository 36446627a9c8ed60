using UnityEngine;

public class MarineRelationshipEventHandler : MonoBehaviour
{
    public enum RelationshipEvent
    {
        Attacked
    }

    /// <summary>
    /// Adjusts how the other marine rates the actor. Attacked (friendly fire, or a shot landing next to the other
    /// marine): the other's dislike of the actor rises by 1 and its like falls by 1, not below 0. Only marines
    /// (objects with a UnitClass) count, and a marine is never rated against itself.
    /// </summary>
    public void TriggerRelationshipEvent(RelationshipEvent relationshipEvent, GameObject actor, GameObject other)
    {
        UnitClass actorClass = actor != null ? actor.GetComponent<UnitClass>() : null;
        UnitClass otherClass = other != null ? other.GetComponent<UnitClass>() : null;
        GAME_MAIN main = GetComponent<GAME_MAIN>();
        if (actorClass == null || otherClass == null || actorClass == otherClass || main == null)
        {
            return;
        }
        if (main.marineRelationshipHandler == null)
        {
            main.InstantiateMarineRelationships();
        }

        MarineRelationshipHandler.RelationshipRatings rating =
            main.marineRelationshipHandler.GetRelationship(otherClass.serialNumber, actorClass.serialNumber);
        switch (relationshipEvent)
        {
            case RelationshipEvent.Attacked:
                rating.dislikeRating++;
                rating.likeRating = Mathf.Max(0, rating.likeRating - 1);
                break;
        }
    }
}
