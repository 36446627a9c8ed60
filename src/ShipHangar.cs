/// <summary>
/// Keeps a fixed roster of three ship records, each holding a name, a ShipType and a ShipDuty. The
/// array is sized by shipHangarSizeLimit. InitializeHangar fills slot 0 with the I.S.S. Delhi as a
/// drop ship and every later slot with a "NoShip" placeholder whose type and duty are Null. Until
/// InitializeHangar runs, each slot holds a default struct: a null name, and type and duty of Null,
/// because Null is the first, zero-valued member of both enums.
/// </summary>
public class ShipHangar  
{
    #region Enums
    [System.Serializable]
    public enum ShipType
    {
        Null,
        Delhi,
        AlienShrimp,
        RoboCrab
    };

    [System.Serializable]
    public enum ShipDuty
    {
        Null,
        DropShip,
        Patrol
    };

    public struct ShipData
    {
        public string name;
        public ShipType type;
        public ShipDuty duty;
    }
    #endregion

    public const int shipHangarSizeLimit = 3;
    public ShipData[] shipsControlled = new ShipData[shipHangarSizeLimit];

    public void InitializeHangar()
    {
        // First ship you control is the I.S.S. Delhi
        shipsControlled[0] = CreateNewShip("I.S.S. Delhi", ShipType.Delhi, ShipDuty.DropShip);

        for (int i = 1; i < shipHangarSizeLimit; ++i)
        {
            shipsControlled[i] = CreateNewShip("NoShip", ShipType.Null, ShipDuty.Null);
        }
    }

    ShipData CreateNewShip(string name, ShipType type, ShipDuty duty)
    {
        return new ShipData
        {
            name = name,
            type = type,
            duty = duty
        };
    }
}
