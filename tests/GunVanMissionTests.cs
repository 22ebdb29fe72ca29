/*
 * Tests for GunVanMission that build a fresh mission on a reset Host, then drive it frame by frame
 * with pressed controls and dialled contacts. They check the results through the world's entities
 * and blips, the help text, the visible LemonUI menus and the player's money and weapons. Parallel
 * runs are turned off for the assembly because every test resets and drives the same static Host
 * and Game state.
 */
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;
using GTAO_TheGunVanInSP;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GunVanTests
{
    /// <summary>
    /// Drives GunVanMission through the host stand-in, as the game does: frames, controls, calls.
    /// </summary>
    public class GunVanMissionTests
    {
        /// <summary>
        /// xUnit builds a new instance of this class for each test, so each test gets its own
        /// mission.
        /// </summary>
        readonly GunVanMission mission;

        public GunVanMissionTests()
        {
            // Reset comes first so that entities, controls and calls left by an earlier test are
            // cleared before the mission is built.
            Host.Reset();
            mission = new GunVanMission();
        }

        static Ped Player => Game.Player.Character;

        /// <summary>
        /// The first entry of the mission's object set is the timed van; the tests read entries 1
        /// to 3 relative to it.
        /// </summary>
        Entity TimedVan => mission.GTAO_GunVan_Objects.Entities[0].Entity;

        /// <summary>
        /// A negative Y offset in the van's own frame gives a point behind the van, along its
        /// heading.
        /// </summary>
        Vector3 BehindTimedVan(float distance) => TimedVan.GetOffsetPosition(new Vector3(0, -distance, 0));

        /// <summary>
        /// The loop runs while i is below the fractional frame count, so the count is rounded up.
        /// With a 16 ms frame, Run(0.1f) gives 100 / 16 = 6.25 and runs 7 frames.
        /// </summary>
        static void Run(float seconds)
        {
            for (int i = 0; i < seconds * 1000 / Host.FrameTime; i++)
            {
                Host.RunFrame();
            }
        }

        /// <summary>
        /// The control is queued and then one frame is run, so the mission reads it in that frame.
        /// </summary>
        static void Press(GTA.Control control)
        {
            Host.Press(control);
            Host.RunFrame();
        }

        static float Distance(Vector3 a, Vector3 b) => (a - b).Length();

        /// <summary>
        /// Matches props by model name across the whole world, so it counts the weapon display
        /// props that are currently spawned.
        /// </summary>
        static Prop[] WeaponProps(string model) => World.GetAllEntities().OfType<Prop>().Where(prop => prop.Model.ToString() == model).ToArray();

        [Fact]
        public void TimedVanStandsAtASpawnWithBlipSeatedSellerAndHiddenRifle()
        {
            Run(0.1f);
            List<GunVanMission.ObjectPlacementMap> set = mission.GTAO_GunVan_Objects.Entities;
            // The position match allows 0.01 units of error, but the heading must match a spawn
            // exactly.
            Assert.Contains(mission.GunVanSpawns, spawn => Distance(new Vector3(spawn.X, spawn.Y, spawn.Z), TimedVan.Position) < 0.01f && spawn.H == TimedVan.Heading);
            Assert.Equal("Gun Van", TimedVan.AttachedBlip.Name);
            Assert.Equal((BlipSprite)844, TimedVan.AttachedBlip.Sprite);
            Assert.True(TimedVan.AttachedBlip.IsShortRange);
            Assert.InRange(Distance(set[1].Entity.Position, TimedVan.Position), 0, 2.5f);
            Assert.InRange(Distance(set[3].Entity.Position, TimedVan.Position), 0, 2.5f);
            Assert.Equal(0, set[2].Entity.Opacity);
        }

        [Fact]
        public void PhonedVanAnswersDrivesToThePlayerAndTheSellerFacesThemFromBehindIt()
        {
            Player.Position = new Vector3(100, 100, 20);
            iFruitAddon2.CustomiFruit.Dial("Gun Van");
            // At 2.9 s after the dial there is no van yet, and at 3.1 s there is one, so the
            // contact answers between those two times.
            Run(2.9f);
            Assert.Null(mission.SellerVehicle);
            Run(0.2f);
            Vehicle van = mission.SellerVehicle;
            Assert.Equal("cavalcade", van.Model.ToString());
            Assert.Same(van, mission.SellerPed.CurrentVehicle);
            Assert.Equal("Gun Van", van.AttachedBlip.Name);
            // The van spawns 150 to 250 units from the player and then has 15 seconds to drive to
            // within 12 units.
            Assert.InRange(Distance(van.Position, Player.Position), 150, 250);
            Assert.Contains("A Gun van is on its way to you!", Host.Notifications);

            Run(15);
            Ped seller = mission.SellerPed;
            Assert.InRange(Distance(van.Position, Player.Position), 0, 12);
            Assert.InRange(Distance(seller.Position, van.GetOffsetPosition(new Vector3(-1, -2.5f, 0))), 0, 1.5f);
            Vector3 toPlayer = Player.Position - seller.Position;
            Vector3 forward = seller.GetOffsetPosition(new Vector3(0, 1, 0)) - seller.Position;
            // The seller's forward offset has length 1, so its planar dot product with the
            // direction to the player, divided by that direction's length, is 1 only when the
            // seller faces the player.
            Assert.Equal(1, (forward.X * toPlayer.X + forward.Y * toPlayer.Y) / toPlayer.Length(), 2);
        }

        [Fact]
        public void AtTheVansBackContextOpensTheMenuAndTheVanStaysFrozenWhileItIsOpen()
        {
            Run(0.1f);
            // At 3.5 units behind the van the prompt shows and the back left door is open before
            // anything is pressed.
            Player.Position = BehindTimedVan(3.5f);
            Host.RunFrame();
            Assert.Equal("Press ~INPUT_CONTEXT~ to Browse Weapons & Gear", Host.HelpText);
            Assert.True(((Vehicle)TimedVan).Doors[VehicleDoorIndex.BackLeftDoor].IsOpen);

            Press(GTA.Control.Context);
            Host.RunFrame();
            Assert.Equal("Gun Van", Assert.Single(LemonUI.ObjectPool.VisibleMenus).Title);
            Assert.True(TimedVan.IsPositionFrozen);

            Press(GTA.Control.FrontendCancel);
            Host.RunFrame();
            Assert.Empty(LemonUI.ObjectPool.VisibleMenus);
            Assert.False(TimedVan.IsPositionFrozen);
        }

        [Fact]
        public void ShopSellsTheSelectedWeaponForItsPriceShowsItAtTheVanAndRefusesShortMoney()
        {
            Run(0.1f);
            Player.Position = BehindTimedVan(2.5f);
            Game.Player.Money = 10000;
            Press(GTA.Control.Context);
            // Accepting the first entry spawns a pistol prop 0.1 units below the hidden rifle's
            // spot; the second accept buys it for 2500.
            Press(GTA.Control.FrontendAccept);
            Vector3 rifle = mission.GTAO_GunVan_Objects.Entities[2].Entity.Position;
            Assert.InRange(Distance(Assert.Single(WeaponProps("w_pi_pistol")).Position, rifle - new Vector3(0, 0, 0.1f)), 0, 0.01f);

            Press(GTA.Control.FrontendAccept);
            Assert.Equal(10000 - 2500, Game.Player.Money);
            Assert.True(Player.Weapons.ContainsKey(WeaponHash.Pistol));

            Game.Player.Money = 0;
            // Moving down with no money swaps the display prop to the SMG. The following accept
            // then leaves both the money and the weapons unchanged.
            Press(GTA.Control.FrontendDown);
            Assert.Empty(WeaponProps("w_pi_pistol"));
            Assert.Single(WeaponProps("w_sb_smg"));
            Press(GTA.Control.FrontendAccept);
            Assert.Equal(0, Game.Player.Money);
            Assert.False(Player.Weapons.ContainsKey(WeaponHash.SMG));

            // Closing the menu also removes the display prop.
            Press(GTA.Control.FrontendCancel);
            Assert.Empty(WeaponProps("w_sb_smg"));
        }

        [Fact]
        public void AbortDeletesEveryEntityAndBlipTheScriptSpawned()
        {
            iFruitAddon2.CustomiFruit.Dial("Gun Van");
            Run(3.5f);
            Assert.NotNull(mission.SellerPed);
            Player.Position = BehindTimedVan(2.5f);
            Press(GTA.Control.Context);
            Press(GTA.Control.FrontendAccept);
            Assert.Single(WeaponProps("w_pi_pistol"));
            // After the abort only the player remains, covering the ordered van, the timed van set
            // and the display prop.
            mission.Abort();
            Assert.Equal(new Entity[] { Player }, World.GetAllEntities());
            Assert.Empty(World.GetAllBlips());
        }

        [Fact]
        public void TimedVanIsKeptAtItsTurnOnlyWhileThePlayerIsWithin100Units()
        {
            Run(0.1f);
            Entity van = TimedVan;
            Player.Position = van.Position + new Vector3(50, 0, 0);
            // A player 50 units away keeps the same van through 301 s. At 150 units the van is
            // replaced by a different entity.
            Run(301);
            Assert.Same(van, TimedVan);
            Player.Position = van.Position + new Vector3(150, 0, 0);
            Run(301);
            Assert.NotSame(van, TimedVan);
        }

        [Fact]
        public void DistanceHelpersReadVdist2AsTheSquaredDistance()
        {
            Vector3 a = new Vector3(1, 1, 1);
            Vector3 b = new Vector3(4, 5, 1);
            // From (1,1,1) to (4,5,1) the legs are 3 and 4, so the distance is 5.
            Assert.Equal(5f, GunVanMission.GetDistance(a, b), 3);
            // The comparisons use the squared distance 25 against the squared limit, so "<=" 5
            // holds, "<" 5 fails and "<" 5.5 (30.25) holds.
            Assert.True(GunVanMission.GetDistance_VDIST2(a, b, "<=", 5));
            Assert.False(GunVanMission.GetDistance_VDIST2(a, b, "<", 5));
            Assert.True(GunVanMission.GetDistance_VDIST2(a, b, "<", 5.5f));
            Assert.True(GunVanMission.GetDistance_VDIST2(a, b, ">=", 5));
            Assert.False(GunVanMission.GetDistance_VDIST2(a, b, ">", 5));
            Assert.True(GunVanMission.GetDistance_VDIST2(a, b, ">", 4.5f));
            Assert.False(GunVanMission.GetDistance_VDIST2(a, b, "==", 5));
        }

        [Fact]
        public void HelpTextLongerThan99CharactersIsShownWhole()
        {
            // 150 characters in total, which is more than 99, to show the text is not cut off.
            string text = new string('a', 99) + new string('b', 51);
            mission.DisplayHelpTextThisFrame(text, 1);
            Assert.Equal(text, Host.HelpText);
        }

        [Fact]
        public void CreateEntitesAttachesToTheFirstMatchingHandleAndLeavesAnOrphanFree()
        {
            int crate = Game.GenerateHash("xm3_prop_xm3_crate_ammo_01a");
            int rifle = Game.GenerateHash("w_ar_assaultrifle_luxe");
            // The first two entries share handle 1. The third asks to attach to handle 1 with bone
            // -1, and the fourth asks for handle 99, which no entry has.
            GunVanMission.MissionOjects set = new GunVanMission.MissionOjects(new List<GunVanMission.ObjectPlacementMap>
            {
                new GunVanMission.ObjectPlacementMap(crate, 1, 0u, new Vector3(10, 0, 0), Vector3.Zero, -1, -1, Vector3.Zero, Vector3.Zero),
                new GunVanMission.ObjectPlacementMap(crate, 1, 0u, new Vector3(20, 0, 0), Vector3.Zero, -1, -1, Vector3.Zero, Vector3.Zero),
                new GunVanMission.ObjectPlacementMap(rifle, 2, 0u, new Vector3(30, 0, 0), Vector3.Zero, 1, -1, new Vector3(0, 0, 1), Vector3.Zero),
                new GunVanMission.ObjectPlacementMap(rifle, 3, 0u, new Vector3(40, 0, 0), Vector3.Zero, 99, 0, new Vector3(0, 0, 1), Vector3.Zero),
            });
            set.CreateEntites(false);
            // The third entry attaches to the first entry with handle 1, at (10,0,0) plus its
            // (0,0,1) offset, and its bone -1 is stored as 0.
            Assert.Equal(new Vector3(10, 0, 1), set.Entities[2].Entity.Position);
            Assert.Equal(0, set.Entities[2].EntityToAttachBone);
            // With no entry for handle 99, the fourth entity stays at its own placement.
            Assert.Equal(new Vector3(40, 0, 0), set.Entities[3].Entity.Position);
        }

        [Fact]
        public void LoadStreamedTextureDictReturnsOnceTheDictionaryIsLoaded()
        {
            // The call returns the dictionary name only after the native reports the dictionary
            // loaded.
            Assert.Equal("commonmenu", GunVanMission.LoadStreamedTextureDict("commonmenu"));
            Assert.True(Function.Call<bool>(Hash.HAS_STREAMED_TEXTURE_DICT_LOADED, "commonmenu"));
        }
    }
}
