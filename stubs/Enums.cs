// Stand-in for ScriptHookVDotNet v3's enums in GTA: only the members that src/ and the host use.
// WeaponHash carries the game's values: GenerateHash of "weapon_" and the name.
namespace GTA
{
    public enum Control
    {
        Context,
        FrontendUp,
        FrontendDown,
        FrontendAccept,
        FrontendCancel
    }

    public enum PedHash : uint
    {
    }

    public enum VehicleHash : uint
    {
    }

    public enum WeaponHash : uint
    {
        Pistol = 453432689u,
        SMG = 736523883u,
        AssaultRifle = 3220176749u,
        PumpShotgun = 487013001u,
        SniperRifle = 100416529u,
        Grenade = 2481070269u,
        StickyBomb = 741814745u,
        Molotov = 615608432u,
        PipeBomb = 3125143736u
    }

    public enum BlipColor
    {
        White
    }

    public enum BlipSprite
    {
    }

    public enum VehicleColor
    {
    }

    public enum AnimationFlags
    {
        Loop
    }

    public enum MarkerType
    {
        ChevronUpx1
    }

    public enum VehicleSeat
    {
        Driver
    }

    public enum VehicleDoorIndex
    {
        BackLeftDoor,
        BackRightDoor,
        Trunk
    }

    public enum VehicleModType
    {
        Frame
    }
}
