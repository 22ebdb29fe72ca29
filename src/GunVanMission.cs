/*
 * Runs a single-player gun van feature as one script. A fixed van set is rebuilt from placement
 * data and moved to a random spawn point every five minutes, unless the player is within 100 units
 * of it. The set holds a van, a seller ped, a crate and a rifle prop. A second van set is built
 * when the player answers the "Gun Van" phone contact, and its seller ped drives that van to the
 * player. Each tick, when the player is near a point 2.5 units behind a van, the script opens the
 * van's doors, shows help text and hands display-gun data to the weapon helper, and the context
 * key opens the LemonUI weapons menu. ObjectPlacementMap entries create their own entities, and
 * MissionOjects deletes, creates and links them through attach identifiers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GTA;
using GTA.Native;
using GTA.Math;
using System.Drawing;
using iFruitAddon2;
using LemonUI;
using LemonUI.Menus;

using LemonUI.Elements;
namespace GTAO_TheGunVanInSP
{
    /// <summary>
    /// Script subclass whose constructor wires the phone contact and the Tick and Aborted handlers;
    /// all spawn, seller and menu state lives in its fields between ticks.
    /// </summary>
    public class GunVanMission : Script
    {
        /// <summary>
        /// Builds a model from the name and asks the game to stream it with a 250 ms request
        /// timeout. If the model exists in the game archive and is valid, it waits in 50 ms steps
        /// until the model is loaded, which blocks the script until then. Otherwise the request is
        /// released and the same unloaded model is still returned, so a caller has to check it
        /// before spawning.
        /// </summary>
        public Model RequestModel(string Name)
        {
            Model requestedmodel = new Model(Name);
            requestedmodel.Request(250);
            if (requestedmodel.IsInCdImage && requestedmodel.IsValid)
            {
                while (!requestedmodel.IsLoaded)
                    Wait(50);
                return requestedmodel;
            }
            else
            {
                requestedmodel.MarkAsNoLongerNeeded();
                return requestedmodel;
            }
        }
        /// <summary>
        /// Same request-and-wait steps as the string overload, keyed by a vehicle hash.
        /// </summary>
        public Model RequestModel(VehicleHash Name)
        {
            Model requestedmodel = new Model(Name);
            requestedmodel.Request(250);
            if (requestedmodel.IsInCdImage && requestedmodel.IsValid)
            {
                while (!requestedmodel.IsLoaded)
                    Wait(50);
                return requestedmodel;
            }
            else
            {
                requestedmodel.MarkAsNoLongerNeeded();
                return requestedmodel;
            }
        }
        /// <summary>
        /// Same request-and-wait steps, keyed by a ped hash.
        /// </summary>
        public Model RequestModel(PedHash Name)
        {
            Model requestedmodel = new Model(Name);
            requestedmodel.Request(250);
            if (requestedmodel.IsInCdImage && requestedmodel.IsValid)
            {
                while (!requestedmodel.IsLoaded)
                    Wait(50);
                return requestedmodel;
            }
            else
            {
                requestedmodel.MarkAsNoLongerNeeded();
                return requestedmodel;
            }
        }
        /// <summary>
        /// Same request-and-wait steps, keyed by a raw int hash.
        /// </summary>
        public Model RequestModel(int Name)
        {
            Model requestedmodel = new Model(Name);
            requestedmodel.Request(250);
            if (requestedmodel.IsInCdImage && requestedmodel.IsValid)
            {
                while (!requestedmodel.IsLoaded)
                    Wait(50);
                return requestedmodel;
            }
            else
            {
                requestedmodel.MarkAsNoLongerNeeded();
                return requestedmodel;
            }
        }

        /// <summary>
        /// Phone built in the constructor; OnTick calls its Update every tick, and loadMenu closes
        /// it once the contact answers.
        /// </summary>
        private iFruitAddon2.CustomiFruit ifruit;
        /// <summary>
        /// Stays false until the end of the first tick; the van interaction block in OnTick only
        /// runs on the ticks after that.
        /// </summary>
        public bool CreatedVan = false;

        /// <summary>
        /// Menu banner, 108 units high and zero wide; CreateBanner replaces this instance with a
        /// black one, and SetBanner gives that same object to every menu.
        /// </summary>
        public LemonUI.Elements.ScaledRectangle RectangleGUI = new LemonUI.Elements.ScaledRectangle(new System.Drawing.Point(0, 0), new Size(0, 108));

        /// <summary>
        /// Finds a vehicle-node position near desiredPos by asking the game for the nth closest
        /// node of a node type chosen from roadtype, starting with n = 1. AnyRoad and Offroad pass
        /// type 1, Road passes 0 and Water passes 3. Only Offroad then retries with n = 2, 3 and so
        /// on while the node id is invalid, stopping once n reaches 500. The node's position is
        /// read back and, when sidewalk is true, moved to the next sidewalk position.
        /// </summary>
        public static Vector3 GenerateSpawnPos(Vector3 desiredPos, Nodetype roadtype, bool sidewalk)
        {
            Vector3 pos = Vector3.Zero;
            bool offroad = false;
            OutputArgument outArg = new OutputArgument();
            int nodeIndex = 1;
            int nodeType = 0;

            if (roadtype == Nodetype.AnyRoad)
                nodeType = 1;

            if (roadtype == Nodetype.Road)
                nodeType = 0;

            if (roadtype == Nodetype.Offroad)
            {
                nodeType = 1;
                offroad = true;
            }

            if (roadtype == Nodetype.Water)
                nodeType = 3;



            int node = Function.Call<int>(Hash.GET_NTH_CLOSEST_VEHICLE_NODE_ID, desiredPos.X, desiredPos.Y, desiredPos.Z, nodeIndex, nodeType, 300f, 300f);

            if (offroad)
            {
                while (!Function.Call<bool>(Hash.IS_VEHICLE_NODE_ID_VALID, node) && nodeIndex < 500)
                {
                    nodeIndex++;
                    node = Function.Call<int>(Hash.GET_NTH_CLOSEST_VEHICLE_NODE_ID, desiredPos.X, desiredPos.Y, desiredPos.Z, nodeIndex, nodeType, 300f, 300f);
                }
            }

            // The native writes the node position into outArg, so the result can only be read
            // after this call.
            Function.Call(Hash.GET_VEHICLE_NODE_POSITION, node, outArg);

            pos = outArg.GetResult<Vector3>();

            if (sidewalk)
                pos = World.GetNextPositionOnSidewalk(pos);

            return pos;
        }
        /// <summary>
        /// Seller ped created by loadMenu and steered toward the player by OnTick; it is deleted on
        /// the next loadMenu call and on shutdown.
        /// </summary>
        public Ped SellerPed;

        #region GUNLOCKERMENU
        /// <summary>
        /// Runs when the Gun Van contact answers. It rebuilds the callable van set, and because
        /// CreateEntites deletes the previous set first, only one such van exists at a time. If the
        /// van entity exists, a seller from the named model is created at the van, put in the
        /// driver seat, and the van is sent toward the player.
        /// </summary>
        public void loadMenu(iFruitAddon2.iFruitContact contact)
        {
            ifruit.Close();
            // The earlier seller goes with the earlier van, so calling again leaves no ped behind.
            if (SellerPed != null)
            {
                SellerPed.Delete();
            }
            Callable_GunVan_Objects.CreateEntites(false);
            if (Callable_GunVan_Objects.Entities[0].Entity != null)
            {
                Vehicle GunVan = (Vehicle)Callable_GunVan_Objects.Entities[0].Entity;
           
                SellerPed = World.CreatePed(RequestModel("ig_gunvanseller"), GunVan.Position);
                SellerPed.SetIntoVehicle(GunVan, VehicleSeat.Driver);
                // The van is moved after the driver is seated, so the seller moves with it, and
                // the attached gun frame and rifle follow through their attachments; the target is
                // a road node near a random point within 200 units of the player.
                GunVan.Position = GenerateSpawnPos(Game.Player.Character.Position.Around(200), Nodetype.AnyRoad, false);
                // Hands control to OnTick. SellerDrivingToPlayerTimer keeps whatever value it last
                // had, so the first drive order can come sooner than a full 50-tick wait.
                SellerDrivingToPlayer = true;
                SellerVehicle = GunVan;
                SellerVehicle.AddBlip();
                SellerVehicle.AttachedBlip.Color = BlipColor.White;
                // The blip sprite is set by number; OnTick uses the same value for the fixed van's
                // blip.
                SellerVehicle.AttachedBlip.Sprite = (BlipSprite)844;
                SellerVehicle.AttachedBlip.Name = "Gun Van";
                SellerVehicle.AttachedBlip.IsShortRange = true;
                GTA.UI.Notification.Show("A Gun van is on its way to you!");

            }
        }
        /// <summary>
        /// Every menu that receives the shared banner at setup; the weapons menu is added first,
        /// and the list is then passed to the helper's SetupWeapons.
        /// </summary>
        public List<NativeMenu> GLemonUIMenusNativeMenus = new List<NativeMenu>();

        #endregion

        /// <summary>
        /// Requests the streamed texture dictionary and yields one frame at a time until the game
        /// reports it as loaded, then returns the same name so the call can be used inline. It does
        /// not return while the dictionary stays unloaded.
        /// </summary>
        public static string LoadStreamedTextureDict(string dict)
        {
            while (!Function.Call<bool>(Hash.HAS_STREAMED_TEXTURE_DICT_LOADED, dict))
            {
                Function.Call(Hash.REQUEST_STREAMED_TEXTURE_DICT, dict);
                Script.Yield();
            }
            return dict;
        }




        /// <summary>
        /// Spawn points for the fixed van as X, Y, Z and heading H. OnTick picks one of these 19
        /// entries by a random index over Count, so entries can be added or removed without any
        /// other change.
        /// </summary>
        public List<Vector4> GunVanSpawns = new List<Vector4> { new Vector4 { X = 2666.7f, Y = 1510.974f, Z = 23.5f, H = 88.7f },
        new Vector4 { X = -2166.18f, Y = 4285.96f, Z = 47.97f, H = -16.3f},
        new Vector4 { X = 1539.019f, Y = 784.61f, Z = 76.45f, H = -119.78f},
        new Vector4 { X = 2340.43f, Y = 3054.06f, Z = 47.15f, H = 55.7f},
        new Vector4 { X = 1099.268f, Y = -332.57f, Z = 66.21f, H = -57.11f},
        new Vector4 { X = 779.083f, Y = -3265.084f, Z = 4.9f, H = 1.9f},
        new Vector4 { X = 795.73f, Y = 1208.92f, Z = 338.18f, H = 152.17f},
        new Vector4 { X = -29.06f, Y = 6435.47f, Z = 30.4f, H = -135.11f},
        new Vector4 { X = -786.667f, Y = 5401.06f, Z = 33.17f, H = -88.5f},
        new Vector4 { X = 1796.25f, Y = 3897.007f, Z = 33f, H = 15.07f},
        new Vector4 { X = -1333.15f, Y = -1163.907f, Z = 3.56f, H = 90.09f},
        new Vector4 { X = 1508.228f, Y = -2148.008f, Z = 76.17f, H = 92.88f},
        new Vector4 { X = 1136.18f, Y = -1358.88f, Z = 33.58f, H = 89.22f},
        new Vector4 { X = -477.67f, Y = -741.21f, Z = 39.2f, H = 83.76f},
        new Vector4 { X = 1465.509f, Y = 6553.83f, Z = 13.03f, H = -66.8f},
        new Vector4 { X = 972.63f, Y = -1719.715f, Z = 29.58f, H = -94.3f},
        new Vector4 { X = 275.33f, Y = 66.91f, Z = 93.37f, H = 158.76f},
        new Vector4 { X = 894.55f, Y = 3604.36f, Z = 31.82f, H = 95.18f},
        new Vector4 { X = -3188.69f, Y = 1086.621f, Z = 19.86f, H = 150.12f}};

        /// <summary>
        /// Holder for a position and a heading; OnTick writes H to the van's Heading.
        /// </summary>
        public class Vector4
        {
            public float X { get; set; }
            public float Y { get; set; }
            public float Z { get; set; }
            public float H { get; set; }
            public Vector4()
            {

            }

            public Vector4(float x, float y, float z, float h)
            {
                X = x;
                Y = y;
                Z = z;
                H = h;
            }
        }

        /// <summary>
        /// Kind that ObjectPlacementMap.RequestModel uses to choose which hash type the model is
        /// built from.
        /// </summary>
        public enum ObjectType
        {
            Ped,
            Prop,
            Vehicle
        }
        /// <summary>
        /// Road category for GenerateSpawnPos, where each value is mapped to the node-type number
        /// passed to the native.
        /// </summary>
        public enum Nodetype
        {
            AnyRoad,
            Road,
            Offroad,
            Water
        }
        /// <summary>
        /// Group of placement entries that are built and removed together. Indexes follow list
        /// order, and OnTick and loadMenu rely on them: 0 is the van in both sets, 2 is the rifle
        /// in both, and 1 is the seller in the fixed set.
        /// </summary>
        public class MissionOjects
        {
            /// <summary>
            /// Passes every argument straight to the ATTACH_ENTITY_TO_ENTITY native in the same
            /// order.
            /// </summary>
            public void ATTACH_ENTITY_TO_ENTITY(Entity entity1, Entity entity2, int boneIndex, float xPos, float yPos, float zPos, float xRot, float yRot, float zRot, bool p9, bool useSoftPinning, bool collision, bool isPed, int vertexIndex, bool fixedRot)
            {
                Function.Call(Hash.ATTACH_ENTITY_TO_ENTITY, entity1, entity2, boneIndex, xPos, yPos, zPos, xRot, yRot, zRot, p9, useSoftPinning, collision, isPed, vertexIndex, fixedRot);
            }
            /// <summary>
            /// This is the List with all of the Entities
            /// </summary>
            public List<ObjectPlacementMap> Entities { get; set; }
            /// <summary>
            /// Clears all the entites in the list
            /// </summary>
            public void DeleteEntites()
            {
                // Deletes each entry's blip, radius blip and entity where present; entries with
                // none of them are simply passed over.
                foreach (ObjectPlacementMap Mod in Entities)
                {
                    if (Mod.Blip != null)
                    {
                        Mod.Blip.Delete();
                    }
                    if (Mod.RadiusBlip != null)
                    {
                        Mod.RadiusBlip.Delete();
                    }
                    if (Mod.Entity != null)
                    {
                        Mod.Entity.Delete();
                    }
                }
            }
            /// <summary>
            /// Rebuilds the group in five steps: delete the old entities, create every entry, place
            /// each at its stored position and rotation, attach entries to their targets, then
            /// release and repair them. Attaching needs its own pass after all creation because a
            /// target can come later in the list. In the callable set, the rifle's target 154388
            /// matches the frame's EntityHandle, and the frame's target 680964 matches the van,
            /// giving a rifle-to-frame-to-van chain.
            /// </summary>
            public void CreateEntites()
            {
                DeleteEntites();
                foreach (ObjectPlacementMap Mod in Entities)
                {

                    Mod.CreateObjatCoords();
                }
                foreach (ObjectPlacementMap Mod in Entities)
                {
                    if (Mod.Entity != null)
                    {
                        Mod.Entity.Position = Mod.Position;
                        Mod.Entity.Rotation = Mod.Rotation;
                    }
                }
                foreach (ObjectPlacementMap Mod in Entities)
                {

                    if (Mod.Entity != null)
                    {
                        // A target of -1 means the entry is not attached to anything.
                        if (Mod.EntityToAttachToHandle != -1)
                        {
                            foreach (ObjectPlacementMap Mod2 in Entities)
                            {
                                if (Mod2.Entity != null)
                                {
                                    // Matching uses the placement identifiers given to the
                                    // constructors, not game handles, and the break makes the
                                    // first matching entry the target.
                                    if (Mod.EntityToAttachToHandle == Mod2.EntityHandle)
                                    {
                                        // A bone of -1 is stored back as 0, so the entry keeps
                                        // bone 0 on later rebuilds as well; the callable set's
                                        // frame is such an entry.
                                        if (Mod.EntityToAttachBone == -1)
                                        {
                                            Mod.EntityToAttachBone = 0;
                                        }
                                        Mod.Entity.Position = Mod.Position;
                                        Mod.Entity.Rotation = Mod.Rotation;
                                        // Offset and rotation are relative to the target, so
                                        // moving the target later carries this entity with it;
                                        // OnTick and loadMenu rely on this when they move only the
                                        // van.
                                        ATTACH_ENTITY_TO_ENTITY(Mod.Entity, Mod2.Entity, Mod.EntityToAttachBone, Mod.EntityToAttachOffset.X, Mod.EntityToAttachOffset.Y, Mod.EntityToAttachOffset.Z, Mod.EntityToAttachRotation.X, Mod.EntityToAttachRotation.Y, Mod.EntityToAttachRotation.Z, false, false, false, false, 2, true);
                                        if (Mod.Entity.Model.IsVehicle)
                                        {
                                            var veh = (Vehicle)Mod.Entity;
                                            Function.Call(Hash.SET_VEHICLE_FIXED, veh);
                                            Function.Call(Hash.SET_VEHICLE_DEFORMATION_FIXED, veh);
                                            Function.Call(Hash.SET_VEHICLE_ENGINE_HEALTH, veh, 1000f);
                                            Function.Call(Hash.SET_VEHICLE_PETROL_TANK_HEALTH, veh, 1000f);
                                        }

                                        Function.Call(Hash.SET_ENTITY_NO_COLLISION_ENTITY, Mod.Entity, Mod2.Entity, false);
                                        Function.Call(Hash.SET_ENTITY_NO_COLLISION_ENTITY, Mod2.Entity, Mod.Entity, false);


                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // Final pass: vehicles and peds are unfrozen and every entity loses the
                // invincibility CreateObjatCoords gave it, while props stay frozen. Vehicles get a
                // full repair with engine and tank health of 1000.
                foreach (ObjectPlacementMap Mod in Entities)
                {
                    if (Mod.Entity != null)
                    {
                        if (Mod.Entity.Model.IsVehicle || Mod.Entity.Model.IsPed)
                        {
                            Function.Call(Hash.FREEZE_ENTITY_POSITION, Mod.Entity, false);
                        }
                        Function.Call(Hash.SET_ENTITY_INVINCIBLE, Mod.Entity, false);
                        if (Mod.Entity.Model.IsVehicle)
                        {
                            var veh = (Vehicle)Mod.Entity;
                            Function.Call(Hash.SET_VEHICLE_FIXED, veh);
                            Function.Call(Hash.SET_VEHICLE_DEFORMATION_FIXED, veh);
                            Function.Call(Hash.SET_VEHICLE_ENGINE_HEALTH, veh, 1000f);
                            Function.Call(Hash.SET_VEHICLE_PETROL_TANK_HEALTH, veh, 1000f);
                        }

                    }
                }
            }
            /// <summary>
            /// Follows the same five steps as the parameterless overload; OnTick and loadMenu both
            /// call this overload with false.
            /// </summary>
            public void CreateEntites(bool HasCollision)
            {
                DeleteEntites();
                foreach (ObjectPlacementMap Mod in Entities)
                {
                    Mod.CreateObjatCoords();
                }
                foreach (ObjectPlacementMap Mod in Entities)
                {
                    if (Mod.Entity != null)
                    {
                        Mod.Entity.Position = Mod.Position;
                        Mod.Entity.Rotation = Mod.Rotation;
                    }
                }
                foreach (ObjectPlacementMap Mod in Entities)
                {

                    if (Mod.Entity != null)
                    {
                        if (Mod.EntityToAttachToHandle != -1)
                        {
                            foreach (ObjectPlacementMap Mod2 in Entities)
                            {
                                if (Mod2.Entity != null)
                                {
                                    if (Mod.EntityToAttachToHandle == Mod2.EntityHandle)
                                    {
                                        if (Mod.EntityToAttachBone == -1)
                                        {
                                            Mod.EntityToAttachBone = 0;
                                        }
                                        Mod.Entity.Position = Mod.Position;
                                        Mod.Entity.Rotation = Mod.Rotation;
                                        ATTACH_ENTITY_TO_ENTITY(Mod.Entity, Mod2.Entity, Mod.EntityToAttachBone, Mod.EntityToAttachOffset.X, Mod.EntityToAttachOffset.Y, Mod.EntityToAttachOffset.Z, Mod.EntityToAttachRotation.X, Mod.EntityToAttachRotation.Y, Mod.EntityToAttachRotation.Z, false, false, false, false, 2, true);
                                        if (Mod.Entity.Model.IsVehicle)
                                        {
                                            var veh = (Vehicle)Mod.Entity;
                                            Function.Call(Hash.SET_VEHICLE_FIXED, veh);
                                            Function.Call(Hash.SET_VEHICLE_DEFORMATION_FIXED, veh);
                                            Function.Call(Hash.SET_VEHICLE_ENGINE_HEALTH, veh, 1000f);
                                            Function.Call(Hash.SET_VEHICLE_PETROL_TANK_HEALTH, veh, 1000f);
                                        }

                                        Function.Call(Hash.SET_ENTITY_NO_COLLISION_ENTITY, Mod.Entity, Mod2.Entity, false);
                                        Function.Call(Hash.SET_ENTITY_NO_COLLISION_ENTITY, Mod2.Entity, Mod.Entity, false);


                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                foreach (ObjectPlacementMap Mod in Entities)
                {
                    if (Mod.Entity != null)
                    {
                        if (Mod.Entity.Model.IsVehicle || Mod.Entity.Model.IsPed)
                        {
                            Function.Call(Hash.FREEZE_ENTITY_POSITION, Mod.Entity, false);
                        }
                        Function.Call(Hash.SET_ENTITY_INVINCIBLE, Mod.Entity, false);
                        if (Mod.Entity.Model.IsVehicle)
                        {
                            var veh = (Vehicle)Mod.Entity;
                            Function.Call(Hash.SET_VEHICLE_FIXED, veh);
                            Function.Call(Hash.SET_VEHICLE_DEFORMATION_FIXED, veh);
                            Function.Call(Hash.SET_VEHICLE_ENGINE_HEALTH, veh, 1000f);
                            Function.Call(Hash.SET_VEHICLE_PETROL_TANK_HEALTH, veh, 1000f);
                        }

                    }
                }
            }

            public MissionOjects()
            {

            }

            /// <summary>
            /// Keeps the given list itself, so the entries and the entities they create stay
            /// reachable through Entities.
            /// </summary>
            public MissionOjects(List<ObjectPlacementMap> ListOfEntities)
            {
                Entities = ListOfEntities;
            }

        }

        /// <summary>
        /// Fixed van set, rebuilt by OnTick. Index 0 is the van, with no attach target. Index 1 is
        /// the seller (ped constructor), attached to the van, with Scenario "false" and a looping
        /// animation. Index 2 is the rifle, attached to index 3. Index 3 is the crate, attached to
        /// the van.
        /// </summary>
        public MissionOjects GTAO_GunVan_Objects = new MissionOjects(new List<ObjectPlacementMap>
        {
            new ObjectPlacementMap(Game.GenerateHash("speedo4"), 522504, 219613597u,
                new Vector3(-941.4437F, -3098.1653F, 13.679311F),
                new Vector3(0.26570165F, 0.014104305F, -122.72942F),
                5, 2, 5, -1, -1, -1,
                new Vector3(0, 0, 0),
                new Vector3(0, 0, 0)),
            new ObjectPlacementMap(Game.GenerateHash("ig_gunvanseller"), 100664, 1520835918u,
                new Vector3(-942.6263F, -3096.6921F, 13.961128F),
                new Vector3(-0.25101528F, 0.089145355F, 79.77094F),
                2725352035u, 200, 0, "false",
                "amb@world_human_seat_wall@male@hands_by_sides@idle_a", "idle_a",
                522504, 0,
                new Vector3(-0.5999997F, -1.7899987F, 0.29F),
                new Vector3(0.8600078F, 3.5000012F, -160.99998F)),
            new ObjectPlacementMap(Game.GenerateHash("w_ar_assaultrifle_luxe"), 258871, 753361113u,
                new Vector3(-942.18475F, -3097.7246F, 14.025311F),
                new Vector3(0.26570165F, 0.014104305F, -122.72942F),
                464938, 0,
                new Vector3(0, 0.40999988F, 0.5199998F),
                new Vector3(0, 0, 0)),
            new ObjectPlacementMap(Game.GenerateHash("xm3_prop_xm3_crate_ammo_01a"), 464938, 1846816135u,
                new Vector3(-942.5276F, -3097.5042F, 13.503416F),
                new Vector3(0.26570165F, 0.014104305F, -122.72942F),
                522504, 0,
                new Vector3(0.03f, -1.2699991F, -0.17000002F),
                new Vector3(0, 0, 0)),
        });

        /// <summary>
        /// Callable van set, rebuilt by loadMenu: 0 is the van, 1 is the gun frame attached to the
        /// van, and 2 is the rifle attached to the frame. The set has no ped entry, because
        /// loadMenu creates the seller separately.
        /// </summary>
        public MissionOjects Callable_GunVan_Objects = new MissionOjects(new List<ObjectPlacementMap>
        {
            new ObjectPlacementMap(Game.GenerateHash("cavalcade"), 680964, 2006918058u,
                new Vector3(-944.6635F, -3103.1963F, 13.753105F),
                new Vector3(0.20464645F, -0.00013400994F, -124.47061F),
                4, 4, 111, -1, -1, -1,
                new Vector3(0, 0, 0),
                new Vector3(0, 0, 0)),
            new ObjectPlacementMap(Game.GenerateHash("prop_gun_frame"), 154388, 132273106u,
                new Vector3(-946.0993F, -3102.2107F, 14.196887F),
                new Vector3(0.20464645F, -0.00013400994F, -124.47061F),
                680964, -1,
                new Vector3(1.4901161E-08F, -1.7399988F, 0.44999987F),
                new Vector3(0, 0, 0)),
            new ObjectPlacementMap(Game.GenerateHash("w_ar_assaultrifle_luxe"), 381210, 753361113u,
                new Vector3(-945.8188F, -3102.367F, 14.298029F),
                new Vector3(0.20464645F, -0.00013400994F, -124.47061F),
                154388, 0,
                new Vector3(-0.030000001F, 0.31999993F, 0.049999993F),
                new Vector3(0, 0, 0)),
        });

        /// <summary>
        /// One placement record: model hashes, transform, type-specific settings and attach data,
        /// plus the entity it created. CreateObjatCoords picks ped, vehicle or prop by trying the
        /// Inputtedhash model first as a ped, then as a vehicle, and otherwise making a prop.
        /// </summary>
        public class ObjectPlacementMap
        {
            #region Common
            /// <summary>
            /// This is the ENTITY placed by the script ITSELF
            /// </summary>
            public Entity Entity { get; set; }

            public Vehicle Veh { get; set; }

            public Prop Prop { get; set; }

            public Ped Ped { get; set; }

            public Ped GunnerPed { get; set; }

            public Prop MainProp { get; set; }
            /// <summary>
            /// Was the Entity actaully Placed? If the hash was incorrect it will return FALSE
            /// </summary>
            public bool PlacedObj { get; set; }
            /// <summary>
            /// The Blip of the entity
            /// </summary>
            public Blip Blip { get; set; }
            /// <summary>
            /// The RadiusBlip of the entity
            /// </summary>
            public Blip RadiusBlip { get; set; }
            /// <summary>
            /// The Object's Hash, (correct hash for it to work)
            /// </summary>
            public int Hash { get; set; }
            /// <summary>
            /// The Position of the object
            /// </summary>
            public Vector3 Position { get; set; }
            /// <summary>
            /// the Rotation of the object
            /// </summary>
            public Vector3 Rotation { get; set; }
            #endregion
            #region Vehicle
            /// <summary>
            /// The Primary color of the entity 
            /// </summary>
            public VehicleColor Primary { get; set; }
            /// <summary>
            /// The Secondary color of the entity 
            /// </summary>
            public VehicleColor Secondary { get; set; }
            /// <summary>
            /// The Pearlncent color for the Vehicle
            /// </summary>
            public VehicleColor Pearlescent { get; set; }
            /// <summary>
            /// The vehicle livery
            /// </summary>
            public int Livery { get; set; }
            #endregion
            #region Pickups/Weapons

            /// <summary>
            /// The Weapon hash
            /// </summary>
            public uint WeaponHash { get; set; }
            /// <summary>
            /// The Inout hash
            /// </summary>
            public uint Inputtedhash { get; set; }
            #region Ped
            /// <summary>
            /// Ped health
            /// </summary>
            public int Health { get; set; }
            /// <summary>
            /// Ped Armor
            /// </summary>
            public int Armour { get; set; }
            /// <summary>
            /// The Ped Scenario
            /// </summary>
            public string Scenario { get; set; }
            /// <summary>
            /// The Ped Animation Dictionary
            /// </summary>
            public string AnimDict { get; set; }
            /// <summary>
            /// The Ped Animation Sequence Name
            /// </summary>
            public string AnimName { get; set; }

            #endregion
            #endregion
            #region Attack To
            /// <summary>
            /// The Entity Handle for the Entity, so other entities can be attached to it
            /// </summary>
            public int EntityHandle { get; set; }
            /// <summary>
            /// The entity handle to Attch the Entity to
            /// </summary>
            public int EntityToAttachToHandle { get; set; }
            /// <summary>
            /// The entity bone to attach too
            /// </summary>
            public int EntityToAttachBone { get; set; }
            /// <summary>
            /// The offset to attach the object to the entity
            /// </summary>
            public Vector3 EntityToAttachOffset { get; set; }
            /// <summary>
            /// The rotation to attach the Entity in order to rotate it.
            /// </summary>
            public Vector3 EntityToAttachRotation { get; set; }
            #endregion

            /// <summary>
            /// Set to 100 once the entity has been placed.
            /// </summary>
            public float SpawnDist;
            /// <summary>
            /// Creates the entity from the Hash model when it is valid, and from Inputtedhash
            /// otherwise. New entities start invincible and frozen, so they hold their place until
            /// MissionOjects releases vehicles and peds after attaching. Each RequestModel call
            /// here can block until its model loads.
            /// </summary>
            public void CreateObjatCoords()
            {

                if (RequestModel(Inputtedhash, ObjectType.Ped).IsPed)
                {
                    if (RequestModel(Hash).IsValid)
                    {
                        Entity = World.CreatePed(RequestModel(Hash), Position, Rotation.Z);
                    }
                    else
                    {
                        Entity = World.CreatePed(RequestModel(Inputtedhash, ObjectType.Ped), Position, Rotation.Z);
                    }

                    if (Entity != null)
                    {
                        
                        Function.Call(GTA.Native.Hash.SET_ENTITY_INVINCIBLE, Entity, true);
                        Function.Call(GTA.Native.Hash.FREEZE_ENTITY_POSITION, Entity, true);
                        Ped = (Ped)Entity;
                        if (WeaponHash != ulong.MaxValue)
                        {
                            Ped.Weapons.Give((WeaponHash)WeaponHash, 9999, true, true);
                        }
                        Ped.Health = Health;
                        Ped.Armor = Armour;
                        // The string "false" turns the scenario off; the fixed seller entry uses
                        // this and plays its animation instead.
                        if (!Scenario.Equals("false"))
                        {
                            Function.Call(GTA.Native.Hash.TASK_START_SCENARIO_IN_PLACE, Ped, Scenario, Position.X, Position.Y, Position.Z, Rotation.Z, 0, 0, 1);
                        }
                        // The animation plays only when both names differ from "None", and it
                        // loops.
                        if (!AnimDict.Equals("None") && !AnimName.Equals("None"))
                        {
                            Ped.Task.PlayAnimation(AnimDict, AnimName, 1f, -1, AnimationFlags.Loop);
                        }
                    }
                }
                else if (RequestModel(Inputtedhash, ObjectType.Vehicle).IsVehicle)
                {
                    if (RequestModel(Hash).IsValid)
                    {
                        Entity = World.CreateVehicle(RequestModel(Hash), Position, Rotation.Z);
                    }
                    else
                    {
                        Entity = World.CreateVehicle(RequestModel(Inputtedhash, ObjectType.Vehicle), Position, Rotation.Z);
                    }
                    if (Entity != null)
                    {
                        Function.Call(GTA.Native.Hash.SET_ENTITY_INVINCIBLE, Entity, true);
                        Function.Call(GTA.Native.Hash.FREEZE_ENTITY_POSITION, Entity, true);
                        Vehicle Veh = (Vehicle)Entity;
                        // The mod kit is set before SET_VEHICLE_MOD so that the livery index can
                        // take effect; the colours are cast from the stored VehicleColor values.
                        Function.Call(GTA.Native.Hash.SET_VEHICLE_MOD_KIT, Veh.Handle, 0);
                        Function.Call(GTA.Native.Hash.SET_VEHICLE_COLOURS, Veh, (int)Primary, (int)Secondary);
                        Function.Call(GTA.Native.Hash.SET_VEHICLE_EXTRA_COLOURS, Veh, (int)Pearlescent, 0);
                        // Livery is written to mod slot 48.
                        Function.Call(GTA.Native.Hash.SET_VEHICLE_MOD, Veh, 48, Livery, true);
                    }
                }
                else
                {
                    if (RequestModel(Hash).IsValid)
                    {
                        Entity = World.CreateProp(RequestModel(Hash), Position, Rotation, true, false);
                    }
                    else
                    {
                        Entity = World.CreateProp(RequestModel(Inputtedhash, ObjectType.Prop), Position, Rotation, true, false);
                    }
                    // Any exception from these calls is swallowed, and the Entity check below
                    // still decides whether the entry counts as placed.
                    try
                    {
                        Function.Call(GTA.Native.Hash.SET_ENTITY_INVINCIBLE, Entity, true);
                        Function.Call(GTA.Native.Hash.FREEZE_ENTITY_POSITION, Entity, true);
                        Entity.Position = Position;
                        Entity.Rotation = Rotation;
                        Function.Call(GTA.Native.Hash.FREEZE_ENTITY_POSITION, Entity, true);
                    }
                    catch
                    {

                    }

                }
                // PlacedObj becomes true only when an entity was created. Collision is enabled,
                // props are frozen again and the LOD distance is raised to 3000.
                if (Entity != null)
                {
                    Function.Call(GTA.Native.Hash.SET_ENTITY_COLLISION, Entity, true, true);
                    if (!Entity.Model.IsPed && !Entity.Model.IsVehicle)
                    {
                        Function.Call(GTA.Native.Hash.FREEZE_ENTITY_POSITION, Entity, true);
                    }

                    Entity.LodDistance = 3000;
                    SpawnDist = 100;
                    PlacedObj = true;
                }
            }

            /// <summary>
            /// Builds the model as a ped, vehicle or prop hash according to Type and requests it
            /// with a 50 ms timeout, waiting 1 ms at a time until it loads when it exists and is
            /// valid. Otherwise the request is released and the unloaded model is returned, and
            /// CreateObjatCoords reads IsPed or IsVehicle from it to pick the entity kind.
            /// </summary>
            public Model RequestModel(uint Name, ObjectType Type)
            {
                Model requestedmodel = new Model((int)Name);
                if (Type == ObjectType.Ped)
                {
                    requestedmodel = new Model((PedHash)Name);
                    requestedmodel.Request(50);
                    if (requestedmodel.IsInCdImage && requestedmodel.IsValid)
                    {
                        while (!requestedmodel.IsLoaded)
                            Wait(1);
                        return requestedmodel;
                    }
                    else
                    {
                        requestedmodel.MarkAsNoLongerNeeded();
                    }
                }
                if (Type == ObjectType.Vehicle)
                {
                    requestedmodel = new Model((VehicleHash)Name);
                    requestedmodel.Request(50);
                    if (requestedmodel.IsInCdImage && requestedmodel.IsValid)
                    {
                        while (!requestedmodel.IsLoaded)
                            Wait(1);
                        return requestedmodel;
                    }
                    else
                    {
                        requestedmodel.MarkAsNoLongerNeeded();
                    }
                }
                if (Type == ObjectType.Prop)
                {
                    requestedmodel = new Model((int)Name);
                    requestedmodel.Request(50);
                    if (requestedmodel.IsInCdImage && requestedmodel.IsValid)
                    {
                        while (!requestedmodel.IsLoaded)
                            Wait(1);
                        return requestedmodel;
                    }
                    else
                    {
                        requestedmodel.MarkAsNoLongerNeeded();
                    }
                }

                return requestedmodel;
            }

            /// <summary>
            /// Same request pattern for an int hash with a 50 ms timeout; CreateObjatCoords uses it
            /// for the entry's Hash.
            /// </summary>
            public Model RequestModel(int Name)
            {
                Model requestedmodel = new Model(Name);
                requestedmodel.Request(50);
                if (requestedmodel.IsInCdImage && requestedmodel.IsValid)
                {
                    while (!requestedmodel.IsLoaded)
                        Wait(1);
                    return requestedmodel;
                }
                else
                {
                    requestedmodel.MarkAsNoLongerNeeded();
                    return requestedmodel;
                }
            }
            /// <summary>
            /// Vehicle-hash variant with a 250 ms request timeout.
            /// </summary>
            public Model RequestModel(VehicleHash Name)
            {
                Model requestedmodel = new Model(Name);
                requestedmodel.Request(250);
                if (requestedmodel.IsInCdImage && requestedmodel.IsValid)
                {
                    while (!requestedmodel.IsLoaded)
                        Wait(1);
                    return requestedmodel;
                }
                else
                {
                    requestedmodel.MarkAsNoLongerNeeded();
                    return requestedmodel;
                }
            }
            public ObjectType ObjType { get; set; }
            public VehicleHash VehicleHash { get; set; }
            public ObjectPlacementMap()
            {

            }

            /// <summary>
            /// Vehicle entry. M goes to Hash, AttH to EntityHandle and H to Inputtedhash. PC, SC
            /// and pearl become the three colours, L becomes Livery, and HTAT and Bone set the
            /// attach target and bone. Rotation is written twice and ends as R, while Rot is kept
            /// as EntityToAttachRotation.
            /// </summary>
            public ObjectPlacementMap(int M, int AttH, uint H, Vector3 P, Vector3 R, int PC, int SC, int pearl, int L, int HTAT, int Bone, Vector3 Offset, Vector3 Rot)
            {
                EntityHandle = AttH;
                EntityToAttachToHandle = HTAT;
                EntityToAttachBone = Bone;
                EntityToAttachOffset = Offset;
                EntityToAttachRotation = Rot;
                Rotation = Rot;
                Inputtedhash = H;
                Primary = (VehicleColor)PC;
                Secondary = (VehicleColor)SC;
                Pearlescent = (VehicleColor)pearl;
                Livery = L;
                Hash = M;
                Position = P;
                Rotation = R;
            }
            /// <summary>
            /// Ped entry, using the same hash and attach fields. W is the weapon to give, HP and Am
            /// are health and armour, and Scen is the scenario, with "false" meaning none. AnimD
            /// and AnimN name the animation, with "None" meaning none.
            /// </summary>
            public ObjectPlacementMap(int M, int AttH, uint H, Vector3 P, Vector3 R, uint W, int HP, int Am, string Scen, string AnimD, string AnimN, int HTAT, int Bone, Vector3 Offset, Vector3 Rot)
            {
                EntityHandle = AttH;
                EntityToAttachToHandle = HTAT;
                EntityToAttachBone = Bone;
                EntityToAttachOffset = Offset;
                EntityToAttachRotation = Rot;
                Scenario = Scen;
                AnimDict = AnimD;
                AnimName = AnimN;
                Armour = Am;
                Health = HP;
                Inputtedhash = H;
                WeaponHash = W;
                Hash = M;
                Position = P;
                Rotation = R;
            }

            /// <summary>
            /// Prop entry with hash, transform and attach data; only M is stored as a model hash.
            /// </summary>
            public ObjectPlacementMap(int M, int AttH, uint H, Vector3 P, Vector3 R, int HTAT, int Bone, Vector3 Offset, Vector3 Rot)
            {
                EntityHandle = AttH;
                EntityToAttachToHandle = HTAT;
                EntityToAttachBone = Bone;
                EntityToAttachOffset = Offset;
                EntityToAttachRotation = Rot;
                Rotation = Rot;
                Hash = M;
                Position = P;
                Rotation = R;
            }

            /// <summary>
            /// Minimal form that sets only Hash, Position and a rotation of R around Z.
            /// </summary>
            public ObjectPlacementMap(int M, int H, Vector3 P, float R)
            {
                Hash = M;
                Position = P;
                Rotation = new Vector3(0, 0, R);
            }

        }

        /// <summary>
        /// Set once the menus are built on the first tick; after that OnTick only processes the
        /// pool.
        /// </summary>
        public bool SetupGunLockerMenu;
        private NativeMenu weaponsMenu;
        /// <summary>
        /// Pool holding every menu; it is processed each tick after setup and hidden on shutdown.
        /// </summary>
        private ObjectPool GLmodLemonUIObjectPool;
        private int Num = 827;
        /// <summary>
        /// Point 2.5 units behind a van, recomputed every tick for each van that exists. When both
        /// vans exist, the callable van's value is the one left at the end of the tick.
        /// </summary>
        public Vector3 GunLockerMarker;
        /// <summary>
        /// Builds the phone with its button colours and icons, registers the Gun Van contact whose
        /// answer runs loadMenu, and subscribes OnTick and OnShutdown.
        /// </summary>
        public GunVanMission()
        {
            ifruit = new iFruitAddon2.CustomiFruit
            {
                CenterButtonColor = System.Drawing.Color.Orange,
                LeftButtonColor = System.Drawing.Color.LimeGreen,
                RightButtonColor = System.Drawing.Color.Purple,
                CenterButtonIcon = iFruitAddon2.SoftKeyIcon.Fire,
                LeftButtonIcon = iFruitAddon2.SoftKeyIcon.Police,
                RightButtonIcon = iFruitAddon2.SoftKeyIcon.Website,
            };
            ifruit.SetWallpaper(new iFruitAddon2.Wallpaper("char_facebook"));
            ifruit.SetWallpaper(iFruitAddon2.Wallpaper.BadgerDefault);
            iFruitContact gunVanContact = new iFruitContact("Gun Van");
            gunVanContact.Answered += loadMenu;
            gunVanContact.DialTimeout = 3000;
            gunVanContact.Active = true;
            gunVanContact.Icon = new ContactIcon("CHAR_GANGAPP");
            gunVanContact.Name = "Gun Van";
            ifruit.Contacts.Add(gunVanContact);
            Tick += OnTick;
            
            Aborted += OnShutdown;
        }

        /// <summary>
        /// Runs when the script is aborted and removes the seller and both van sets, so spawned
        /// entities do not stay in the world after the script stops.
        /// </summary>
        void OnShutdown(object sender, EventArgs e)
        {
            if (SellerPed != null)
            {
                SellerPed.Delete();
            }
            if (GTAO_GunVan_Objects != null)
            {

                GTAO_GunVan_Objects.DeleteEntites();
            }
            if (Callable_GunVan_Objects != null)
            {

                Callable_GunVan_Objects.DeleteEntites();
            }
            // Closing the menus makes the shop delete the display gun it shows.
            if (GLmodLemonUIObjectPool != null)
            {
                GLmodLemonUIObjectPool.HideAll();
            }
        }
        /// <summary>
        /// Shows helpText as help text, sending it in pieces of at most 99 characters. A
        /// 150-character text goes as pieces of 99 and 51, and an empty one sends no piece. Shape
        /// is passed as the last argument of the end call; OnTick calls this on every tick while
        /// the player is in range.
        /// </summary>
        public void DisplayHelpTextThisFrame(string helpText, int Shape)
        {
            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP, "CELL_EMAIL_BCON");
            const int maxLength = 99; // 99 appears to be the maximum number of characters that AddTextComponentSubstringPlayerName can accept.

            for (int i = 0; i < helpText.Length; i += maxLength)
            {
                // Passes a portion of the helpText string to the game.
                Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, helpText.Substring(i, Math.Min(maxLength, helpText.Length - i)));
            }
            Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_HELP, 0, 0, 1, Shape);
        }

        /// <summary>
        /// Assigns the shared banner rectangle, so every menu ends up holding the same instance.
        /// </summary>
        public void SetBanner(NativeMenu menu)
        {
            menu.Banner = RectangleGUI;
        }

        /// <summary>
        /// Replaces the banner with a new fully opaque black rectangle; it has to run before
        /// SetBanner, which OnTick ensures on the first tick.
        /// </summary>
        public void CreateBanner()
        {
            RectangleGUI = new LemonUI.Elements.ScaledRectangle(new System.Drawing.Point(0, 0), new Size(0, 108));
            RectangleGUI.Color = Color.FromArgb(255, 0, 0, 0);
        }

        /// <summary>
        /// Takes the square root of the squared distance that VDIST2 returns.
        /// </summary>
        public static float GetDistance(Vector3 _1, Vector3 _2)
        {
            // This pays for a square root; GetDistance_VDIST2 avoids it when only a comparison is
            // needed.
            var distance = Function.Call<float>(Hash.VDIST2, _1.X, _1.Y, _1.Z, _2.X, _2.Y, _2.Z);
            distance = (float)Math.Sqrt(distance);
            return distance;
        }
        /// <summary>
        /// Van the seller drives, set by loadMenu.
        /// </summary>
        public Vehicle SellerVehicle;
        public bool SellerDrivingToPlayer;
        /// <summary>
        /// Tick counter between seller orders, running from 0 to 49.
        /// </summary>
        public int SellerDrivingToPlayerTimer;
        /// <summary>
        /// Game time in ms when the fixed van is next relocated; because it starts at 0, the first
        /// tick relocates the van.
        /// </summary>
        public int NewGunVanLocationTimer;
        /// <summary>
        /// Per-tick driver, in this order: relocate the fixed van when due, steer the seller,
        /// freeze the vans while a menu is open, update the phone, build or process the menus, then
        /// handle van interaction.
        /// </summary>
        void OnTick(object sender, EventArgs e)
        {

            if (Game.GameTime >= NewGunVanLocationTimer)
            {
                // The next relocation is 5 * 60000 = 300000 ms of game time later, and the timer
                // is renewed even when the relocation below is skipped.
                NewGunVanLocationTimer = Game.GameTime + 5 * 60000;
                int random = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, GunVanSpawns.Count);
                Vector4 location = GunVanSpawns[random];
                bool DeleteandSpawn = true;
                // Relocation is skipped while the player is within 100 units of the fixed van, so
                // the van does not vanish from beside them; the next attempt comes five minutes
                // later.
                if (GTAO_GunVan_Objects.Entities[0].Entity != null)
                {
                    if (GetDistance_VDIST2(Game.Player.Character.Position, GTAO_GunVan_Objects.Entities[0].Entity.Position, "<", 100f))
                    {
                        DeleteandSpawn = false;
                    }
                }
                if (DeleteandSpawn)
                {
                    GTAO_GunVan_Objects.DeleteEntites();
                    GTAO_GunVan_Objects.CreateEntites(false);
                    if (GTAO_GunVan_Objects.Entities[0].Entity != null)
                    {
                        if (GTAO_GunVan_Objects.Entities[1].Entity != null)
                        {
                            Ped GunnerPed = (Ped)GTAO_GunVan_Objects.Entities[1].Entity;
                            // The seller stops reacting to events around it, and its relationship
                            // group is set by number.
                            GunnerPed.BlockPermanentEvents = true;
                            GunnerPed.RelationshipGroup = (RelationshipGroup)2;
                        }
                        Vehicle Gunvan = (Vehicle)GTAO_GunVan_Objects.Entities[0].Entity;
                        // Only the van is moved; the seller, crate and rifle follow through their
                        // attachments.
                        Gunvan.Position = new Vector3(location.X, location.Y, location.Z);
                        Gunvan.Heading = location.H;
                        Gunvan.AddBlip();
                        Gunvan.AttachedBlip.Sprite = (BlipSprite)844;
                        Gunvan.AttachedBlip.Color = BlipColor.White;
                        Gunvan.AttachedBlip.Name = "Gun Van";
                        Gunvan.AttachedBlip.IsShortRange = true;
                        // The mod kit is set before Frame mod index 0 is written.
                        Function.Call(Hash.SET_VEHICLE_MOD_KIT, Gunvan.Handle, 0);
                        Gunvan.Mods[VehicleModType.Frame].Index = 0;
                    }
                }

            }


            if (SellerDrivingToPlayer)
            {
                // The counter runs from 0 to 49, so the seller gets a new order on every 50th
                // tick, and the previous task keeps running between orders.
                if (SellerDrivingToPlayerTimer <= 48)
                {
                    SellerDrivingToPlayerTimer++;
                }
                else
                {
                    // When farther than 12 units, the drive task is re-issued toward the player's
                    // current position, passing the current distance as speed. A van 40 units away
                    // gets 40, and the speed drops as it closes in; 156 and 5.0 are passed as they
                    // are.
                    if (GetDistance_VDIST2(Game.Player.Character.Position, SellerVehicle.Position, ">", 12.0f))
                    {
                        Vector3 PlayerPos = Game.Player.Character.Position;

                        Function.Call(Hash.TASK_VEHICLE_DRIVE_TO_COORD_LONGRANGE, SellerPed.Handle, SellerVehicle.Handle, PlayerPos.X, PlayerPos.Y, PlayerPos.Z, GetDistance(Game.Player.Character.Position, SellerVehicle.Position), 156, 5.0f);

                        SellerDrivingToPlayerTimer = 0;
                    }
                    else
                    {
                        // Within 12 units, the seller walks to a point 1 unit left of and 2.5
                        // units behind the van centre, in the van's own frame. A yellow marker is
                        // drawn there only on order ticks, so it shows for one frame in fifty.
                        // Within 1.5 units of that point, the seller turns to face the player
                        // instead.
                        Vector3 GoodPos = SellerVehicle.GetOffsetPosition(new Vector3(-1.0f, -2.5f, 0.0f));
                        if (GetDistance_VDIST2(SellerPed.Position, GoodPos, ">", 1.5f))
                        {
                            World.DrawMarker(MarkerType.ChevronUpx1, GoodPos, new Vector3(0, 0, 0), new Vector3(0, 180, 0), new Vector3(0.65f, 0.65f, 0.65f), Color.Yellow, true, true);
                            Function.Call(Hash.TASK_GO_STRAIGHT_TO_COORD, SellerPed, GoodPos.X, GoodPos.Y, GoodPos.Z, 1.0f, 20000, 0.1F, 512, 0);
                        }
                        else
                        {
                            SellerPed.Task.TurnTo(Game.Player.Character);
                        }
                        SellerDrivingToPlayerTimer = 0;
                    }
                }

            }


            // Both vans are frozen while any menu is visible and unfrozen otherwise, which
            // overrides the unfreeze from CreateEntites on every tick once the pool exists.
            if (GLmodLemonUIObjectPool != null)
            {
                if (GLmodLemonUIObjectPool.AreAnyVisible)
                {
                    if (GTAO_GunVan_Objects.Entities[0].Entity != null)
                    {
                        GTAO_GunVan_Objects.Entities[0].Entity.IsPositionFrozen = true;
                    }

                    if (Callable_GunVan_Objects.Entities[0].Entity != null)
                    {
                        Callable_GunVan_Objects.Entities[0].Entity.IsPositionFrozen = true;
                    }
                }
                else
                {
                    if (GTAO_GunVan_Objects.Entities[0].Entity != null)
                    {
                        GTAO_GunVan_Objects.Entities[0].Entity.IsPositionFrozen = false;
                    }

                    if (Callable_GunVan_Objects.Entities[0].Entity != null)
                    {
                        Callable_GunVan_Objects.Entities[0].Entity.IsPositionFrozen = false;
                    }
                }
            }
            ifruit.Update();
            // First tick only: build the banner, pool and root menu, let the helper's SetupWeapons
            // fill the pool and the list, then give every listed menu the banner. Process is not
            // called on that tick.
            if (!SetupGunLockerMenu)
            {
                CreateBanner();
                GLmodLemonUIObjectPool = new ObjectPool();

                weaponsMenu = new NativeMenu("Gun Van", "Select an Option");

                GLemonUIMenusNativeMenus.Add(weaponsMenu);

                GLmodLemonUIObjectPool.Add(weaponsMenu);
                SetupGunLockerMenu = true;
                HKHModHelperNew.Class1 gunvan = new HKHModHelperNew.Class1();

                gunvan.SetupWeapons(GLmodLemonUIObjectPool, weaponsMenu, GLemonUIMenusNativeMenus);

                for (int i = 0; i < GLemonUIMenusNativeMenus.Count; i++)
                {
                    NativeMenu DisplayedMenu = GLemonUIMenusNativeMenus[i];

                    SetBanner(DisplayedMenu);
                }

            }
            else
            {
                GLmodLemonUIObjectPool.Process();
            }


            // The first tick only sets the flag; van interaction starts on the next tick.
            if (!CreatedVan)
            {
                CreatedVan = true;
            }
            else
            {

                if (GTAO_GunVan_Objects.Entities[0].Entity != null)
                {
                    // The rifle prop is made invisible, while its position and heading are handed
                    // to the helper below.
                    GTAO_GunVan_Objects.Entities[2].Entity.Opacity = 0;
                    Vehicle GunVan = ((Vehicle)GTAO_GunVan_Objects.Entities[0].Entity);
                    // The back doors open once the player is within 10 units and are not closed
                    // again here.
                    if (GetDistance_VDIST2(Game.Player.Character.Position, GTAO_GunVan_Objects.Entities[0].Entity.Position, "<", 10f))
                    {
                        if (!GunVan.Doors[VehicleDoorIndex.BackLeftDoor].IsOpen)
                        {
                            GunVan.Doors[VehicleDoorIndex.BackLeftDoor].Open(false, false);
                        }
                        if (!GunVan.Doors[VehicleDoorIndex.BackRightDoor].IsOpen)
                        {
                            GunVan.Doors[VehicleDoorIndex.BackRightDoor].Open(false, false);
                        }
                    }
                    GunLockerMarker = GunVan.GetOffsetPosition(new Vector3(0.0f, -2.5f, 0));
                    // Three rings around the locker point: help text inside 1.5 units, display-gun
                    // data inside 4 and the menu key inside 2, so the key also works a little
                    // beyond where the prompt shows.
                    if (GetDistance_VDIST2(Game.Player.Character.Position, GunLockerMarker, "<", 1.5f))
                    {
                        DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to Browse Weapons & Gear", 1);

                    }
                    if (GetDistance_VDIST2(Game.Player.Character.Position, GunLockerMarker, "<", 4f))
                    {
                        HKHModHelperNew.Class1.DisplayGun = true;
                        HKHModHelperNew.Class1.GunOffset = new Vector3(0, 0, 0);
                        HKHModHelperNew.Class1.GunHeading = GTAO_GunVan_Objects.Entities[2].Entity.Heading;
                        // The display point is the hidden rifle's position lowered by 0.1, used
                        // together with the rifle's heading.
                        HKHModHelperNew.Class1.GunLockerMarker = new Vector3(GTAO_GunVan_Objects.Entities[2].Entity.Position.X, GTAO_GunVan_Objects.Entities[2].Entity.Position.Y, GTAO_GunVan_Objects.Entities[2].Entity.Position.Z - 0.1f);



                    }

                    if (GetDistance_VDIST2(Game.Player.Character.Position, GunLockerMarker, "<", 2f))
                    {

                        if (Game.IsControlJustPressed(GTA.Control.Context))
                        {
                            // This only opens the menu; a menu that is already open is left as it
                            // is.
                            if (!weaponsMenu.Visible)
                                weaponsMenu.Visible = !weaponsMenu.Visible;

                        }


                    }

                }
                // The callable van gets the same handling, except that its trunk opens at any
                // distance rather than within 10 units.
                if (Callable_GunVan_Objects.Entities[0].Entity != null)
                {
                    Callable_GunVan_Objects.Entities[2].Entity.Opacity = 0;
                    Vehicle GunVan = ((Vehicle)Callable_GunVan_Objects.Entities[0].Entity);
                    if (!GunVan.Doors[VehicleDoorIndex.Trunk].IsOpen)
                    {
                        GunVan.Doors[VehicleDoorIndex.Trunk].Open(false, false);
                    }
                    GunLockerMarker = GunVan.GetOffsetPosition(new Vector3(0.0f, -2.5f, 0));
                    if (GetDistance_VDIST2(Game.Player.Character.Position, GunLockerMarker, "<", 1.5f))
                    {
                        DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to Browse Weapons & Gear", 1);

                    }
                    if (GetDistance_VDIST2(Game.Player.Character.Position, GunLockerMarker, "<", 4f))
                    {
                        HKHModHelperNew.Class1.DisplayGun = true;
                        HKHModHelperNew.Class1.GunOffset = new Vector3(0, 0, 0);
                        HKHModHelperNew.Class1.GunHeading = Callable_GunVan_Objects.Entities[2].Entity.Heading;
                        HKHModHelperNew.Class1.GunLockerMarker = new Vector3(Callable_GunVan_Objects.Entities[2].Entity.Position.X, Callable_GunVan_Objects.Entities[2].Entity.Position.Y, Callable_GunVan_Objects.Entities[2].Entity.Position.Z - 0.1f);

                    }

                    if (GetDistance_VDIST2(Game.Player.Character.Position, GunLockerMarker, "<", 2f))
                    {

                        if (Game.IsControlJustPressed(GTA.Control.Context))
                        {
                            if (!weaponsMenu.Visible)
                                weaponsMenu.Visible = !weaponsMenu.Visible;

                        }


                    }
                }


            }

        }


        /// <summary>
        /// Compares the squared distance that VDIST2 returns against Radius squared. Sign must be
        /// exactly "&lt;=", "&lt;", "&gt;=" or "&gt;"; any other string returns false.
        /// </summary>
        public static bool GetDistance_VDIST2(Vector3 _1, Vector3 _2, string Sign, float Radius)
        {
            bool pass = false;
            // Radius is squared so it can be compared with the squared distance from VDIST2
            // without a square root. A radius of 12 becomes 144, and a point 11 units away gives
            // 121, so ">" is false and "<" is true.
            float radius = Radius * Radius;
            float distance = Function.Call<float>(Hash.VDIST2, _1.X, _1.Y, _1.Z, _2.X, _2.Y, _2.Z);
            if (Sign.Equals("<="))
            {
                if (distance <= radius)
                {
                    pass = true;
                }
            }
            if (Sign.Equals("<"))
            {
                if (distance < radius)
                {
                    pass = true;
                }
            }
            if (Sign.Equals(">="))
            {
                if (distance >= radius)
                {
                    pass = true;
                }
            }
            if (Sign.Equals(">"))
            {
                if (distance > radius)
                {
                    pass = true;
                }
            }
            return pass;
        }
    }
}
