using System.Collections.Generic;

// Held by GAME_MAIN; one rating entry per ordered pair of marine serial numbers (how "from" feels about "to").
public class MarineRelationshipHandler
{
    [System.Serializable]
    public class RelationshipRatings
    {
        public int marineSerialNumberFrom, marineSerialNumberTo;
        public int romanceRating, likeRating, dislikeRating;
    }

    public List<RelationshipRatings> relationshipRatings = new List<RelationshipRatings>();

    /// <summary>
    /// Sets the ratings of the pair, adding the pair when it is not listed yet.
    /// </summary>
    public void AddRelationship(int from, int to, int romance, int like, int dislike)
    {
        RelationshipRatings r = GetRelationship(from, to);
        r.romanceRating = romance;
        r.likeRating = like;
        r.dislikeRating = dislike;
    }

    /// <summary>
    /// The entry of the pair; a new zero entry is added when there is none.
    /// </summary>
    public RelationshipRatings GetRelationship(int from, int to)
    {
        foreach (RelationshipRatings r in relationshipRatings)
        {
            if (r.marineSerialNumberFrom == from && r.marineSerialNumberTo == to)
            {
                return r;
            }
        }
        RelationshipRatings added = new RelationshipRatings { marineSerialNumberFrom = from, marineSerialNumberTo = to };
        relationshipRatings.Add(added);
        return added;
    }
}
