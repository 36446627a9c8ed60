using UnityEngine;
using Xunit;

/// <summary>The first-person scene: facing a crew member or a door (the host's look) and pressing E.</summary>
public class FirstPersonTests
{
    static InteractionBehavior Ib() { return GameObject.Find("FPSController").GetComponent<InteractionBehavior>(); }

    [Fact]
    public void FromTheConsoleTalkToTheCrewAndOpenTheDoor()
    {
        using (TestGame game = new TestGame("mainMenu"))
        {
            game.Run("key BackQuote", "type fpsdemo", "key Return", "look CrewMember", "key E");
            Assert.True(Ib().npcDialogueBox.activeSelf);
            DoorHandler door = GameObject.Find("Door").GetComponent<DoorHandler>();
            game.Run("look Door", "key E", "wait 0.1");
            Assert.False(door.doorClosed);
            Assert.False(door.GetComponent<Collider>().enabled);
            Assert.False(Ib().doorStatusObject.activeSelf);
            Assert.Empty(game.Faults);
        }
    }

    [Fact]
    public void PromptsFollowTheFacedObjectTheBoxClosesOnlyFacingNothing()
    {
        using (TestGame game = new TestGame("firstPersonShooter"))
        {
            InteractionBehavior ib = Ib();
            DoorHandler door = GameObject.Find("Door").GetComponent<DoorHandler>();
            game.Run("look Door");
            Assert.True(ib.doorStatusObject.activeSelf);
            Assert.False(ib.npcDialogueStatus.activeSelf);
            game.Run("look CrewMember");
            Assert.True(ib.npcDialogueStatus.activeSelf);
            Assert.False(ib.doorStatusObject.activeSelf);
            // Open, the box hides the talk prompt and stays open while the player faces the door.
            game.Run("key E", "look Door");
            Assert.True(ib.npcDialogueBox.activeSelf);
            Assert.False(ib.npcDialogueStatus.activeSelf);
            Assert.True(ib.doorStatusObject.activeSelf);
            // Facing nothing in reach closes the box and both prompts; E then does nothing.
            game.Run("look Guard2");
            Assert.False(ib.npcDialogueBox.activeSelf || ib.npcDialogueStatus.activeSelf || ib.doorStatusObject.activeSelf);
            game.Run("key E");
            Assert.True(door.doorClosed);
        }
    }
}
