// Stand-in for the game host's world and ScriptHookVDotNet v3's World, Model, Entity, Vehicle, Ped, Prop
// and Blip: not the game. It keeps the entities that scripts create until they are deleted, and moves
// the ones that have a task.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GTA.Math;

namespace GTA
{
    public static class World
    {
        internal static readonly List<Entity> Entities = new List<Entity>();
        internal static readonly List<Blip> Blips = new List<Blip>();

        public static Ped CreatePed(Model model, Vector3 position, float heading = 0f)
        {
            return model.IsPed ? Add(new Ped(model, position, new Vector3(0, 0, heading))) : null;
        }

        public static Vehicle CreateVehicle(Model model, Vector3 position, float heading = 0f)
        {
            return model.IsVehicle ? Add(new Vehicle(model, position, new Vector3(0, 0, heading))) : null;
        }

        public static Prop CreateProp(Model model, Vector3 position, Vector3 rotation, bool dynamic, bool placeOnGround)
        {
            // The dynamic and placeOnGround flags are ignored here, so the prop stays exactly at
            // the given position instead of being dropped to the ground as the game can do.
            return model.IsValid && !model.IsPed && !model.IsVehicle ? Add(new Prop(model, position, rotation)) : null;
        }

        /// <summary>
        /// Plain stand-in: the world has no sidewalks, so the position comes back as it is.
        /// </summary>
        public static Vector3 GetNextPositionOnSidewalk(Vector3 position)
        {
            return position;
        }

        /// <summary>
        /// Plain stand-in: drawing is the game's.
        /// </summary>
        public static void DrawMarker(MarkerType type, Vector3 pos, Vector3 dir, Vector3 rot, Vector3 scale, Color color, bool bobUpAndDown, bool faceCamera)
        {
        }

        public static Entity[] GetAllEntities()
        {
            return Entities.ToArray();
        }

        public static Blip[] GetAllBlips()
        {
            return Blips.ToArray();
        }

        static T Add<T>(T entity) where T : Entity
        {
            Entities.Add(entity);
            return entity;
        }

        internal static void Clear()
        {
            Entities.Clear();
            Blips.Clear();
        }

        internal static Entity ByHandle(int handle)
        {
            return Entities.FirstOrDefault(entity => entity.Handle == handle);
        }

        /// <summary>
        /// Moves each free, unfrozen entity that has a target toward it at its speed, facing where it
        /// goes, and stops it there.
        /// </summary>
        internal static void MoveTasks(float seconds)
        {
            foreach (Entity entity in Entities)
            {
                if (entity.Target == null || entity.IsPositionFrozen || entity.AttachedTo != null)
                {
                    continue;
                }
                Vector3 way = entity.Target.Value - entity.Position;
                float step = entity.Speed * seconds;
                if (way.Length() <= step)
                {
                    entity.Position = entity.Target.Value;
                    entity.Target = null;
                }
                else
                {
                    // Motion here is a straight line at constant speed, unlike the game's walking
                    // and driving tasks, which follow paths and roads.
                    entity.Position += way * (step / way.Length());
                }
                if (way.X != 0 || way.Y != 0)
                {
                    entity.Heading = Entity.HeadingOf(way);
                }
            }
        }
    }

    public struct Model
    {
        static readonly string[] PedNames = { "player_zero", "ig_gunvanseller" };
        static readonly string[] VehicleNames = { "speedo4", "cavalcade" };
        static readonly string[] PropNames =
        {
            "w_ar_assaultrifle_luxe", "xm3_prop_xm3_crate_ammo_01a", "prop_gun_frame",
            "w_pi_pistol", "w_sb_smg", "w_ar_assaultrifle", "w_sg_pumpshotgun", "w_sr_sniperrifle",
            "w_ex_grenadefrag", "w_ex_pe", "w_ex_molotov", "w_ex_pipebomb"
        };
        static readonly Dictionary<int, string> Names = PedNames.Concat(VehicleNames).Concat(PropNames).ToDictionary(Game.GenerateHash);
        static readonly HashSet<int> Loaded = new HashSet<int>();

        public Model(int hash)
        {
            Hash = hash;
        }

        public Model(string name) : this(Game.GenerateHash(name))
        {
        }

        public Model(PedHash hash) : this((int)hash)
        {
        }

        public Model(VehicleHash hash) : this((int)hash)
        {
        }

        public int Hash { get; }

        public bool IsValid => Names.ContainsKey(Hash);

        public bool IsInCdImage => IsValid;

        public bool IsLoaded => Loaded.Contains(Hash);

        public bool IsPed => IsValid && PedNames.Contains(Names[Hash]);

        public bool IsVehicle => IsValid && VehicleNames.Contains(Names[Hash]);

        /// <summary>
        /// A valid model loads at once.
        /// </summary>
        public bool Request(int timeout)
        {
            if (IsValid)
            {
                Loaded.Add(Hash);
            }
            return IsLoaded;
        }

        public void MarkAsNoLongerNeeded()
        {
            // Here the model unloads at once, so IsLoaded turns false right away. In the game the
            // model only becomes free for streaming to drop later.
            Loaded.Remove(Hash);
        }

        /// <summary>
        /// The model's name, or its hash when it is not in the table.
        /// </summary>
        public override string ToString()
        {
            return IsValid ? Names[Hash] : Hash.ToString();
        }
    }

    public abstract class Entity
    {
        static int lastHandle;
        Vector3 position;
        Vector3 rotation;
        internal Entity AttachedTo;
        internal Vector3 AttachOffset;
        internal Vector3 AttachRotation;
        internal Vector3? Target;
        internal float Speed;

        internal Entity(Model model, Vector3 position, Vector3 rotation)
        {
            Handle = ++lastHandle;
            Model = model;
            this.position = position;
            this.rotation = rotation;
        }

        public int Handle { get; }

        public Model Model { get; }

        /// <summary>
        /// An attached entity stands at its offset from its parent, turned by the parent's heading.
        /// </summary>
        public Vector3 Position
        {
            get => AttachedTo != null ? AttachedTo.GetOffsetPosition(AttachOffset) : position;
            set => position = value;
        }

        public Vector3 Rotation
        {
            get => AttachedTo != null ? AttachedTo.Rotation + AttachRotation : rotation;
            set => rotation = value;
        }

        public float Heading
        {
            get => Rotation.Z;
            set => rotation.Z = value;
        }

        public bool IsPositionFrozen { get; set; }

        public int Opacity { get; set; } = 255;

        public int LodDistance { get; set; }

        public Blip AttachedBlip { get; internal set; }

        public Blip AddBlip()
        {
            AttachedBlip = new Blip(this);
            World.Blips.Add(AttachedBlip);
            return AttachedBlip;
        }

        /// <summary>
        /// The offset is turned by the heading: Y is forward, X is to the right.
        /// </summary>
        public Vector3 GetOffsetPosition(Vector3 offset)
        {
            double heading = Heading * System.Math.PI / 180;
            float cos = (float)System.Math.Cos(heading);
            float sin = (float)System.Math.Sin(heading);
            return Position + new Vector3(offset.X * cos - offset.Y * sin, offset.X * sin + offset.Y * cos, offset.Z);
        }

        public void Delete()
        {
            AttachedBlip?.Delete();
            World.Entities.Remove(this);
        }

        internal static float HeadingOf(Vector3 direction)
        {
            return (float)(System.Math.Atan2(-direction.X, direction.Y) * 180 / System.Math.PI);
        }
    }

    public sealed class Vehicle : Entity
    {
        internal Vehicle(Model model, Vector3 position, Vector3 rotation) : base(model, position, rotation)
        {
        }

        public Dictionary<VehicleDoorIndex, VehicleDoor> Doors { get; } = Enum.GetValues<VehicleDoorIndex>().ToDictionary(index => index, index => new VehicleDoor());

        public Dictionary<VehicleModType, VehicleMod> Mods { get; } = Enum.GetValues<VehicleModType>().ToDictionary(type => type, type => new VehicleMod());
    }

    public sealed class VehicleDoor
    {
        public bool IsOpen { get; private set; }

        public void Open(bool loose, bool instantly)
        {
            // The loose and instantly flags are ignored here; only the open flag is set.
            IsOpen = true;
        }
    }

    public sealed class VehicleMod
    {
        public int Index { get; set; } = -1;
    }

    public sealed class Prop : Entity
    {
        internal Prop(Model model, Vector3 position, Vector3 rotation) : base(model, position, rotation)
        {
        }
    }

    public sealed class Ped : Entity
    {
        internal Ped(Model model, Vector3 position, Vector3 rotation) : base(model, position, rotation)
        {
            Task = new TaskInvoker(this);
        }

        public Vehicle CurrentVehicle { get; private set; }

        public WeaponCollection Weapons { get; } = new WeaponCollection();

        public TaskInvoker Task { get; }

        public int Health { get; set; }

        public int Armor { get; set; }

        public bool BlockPermanentEvents { get; set; }

        public RelationshipGroup RelationshipGroup { get; set; }

        /// <summary>
        /// A seated ped moves with its vehicle.
        /// </summary>
        public void SetIntoVehicle(Vehicle vehicle, VehicleSeat seat)
        {
            // The seat is ignored here: the ped is attached at the vehicle's origin with zero
            // offset, rather than placed in the chosen seat as in the game.
            CurrentVehicle = vehicle;
            AttachedTo = vehicle;
            AttachOffset = Vector3.Zero;
            AttachRotation = Vector3.Zero;
        }

        internal void LeaveVehicle()
        {
            if (CurrentVehicle != null)
            {
                Position = CurrentVehicle.Position;
                Rotation = CurrentVehicle.Rotation;
                AttachedTo = null;
                CurrentVehicle = null;
            }
        }
    }

    /// <summary>
    /// The ammo of each weapon the ped has.
    /// </summary>
    public sealed class WeaponCollection : Dictionary<WeaponHash, int>
    {
        public void Give(WeaponHash hash, int ammoCount, bool equipNow, bool isAmmoLoaded)
        {
            TryGetValue(hash, out int ammo);
            // The equipNow and isAmmoLoaded flags are ignored here. Ammo adds to what the ped
            // already has with no upper limit, while the game caps ammo at each weapon's maximum.
            this[hash] = ammo + ammoCount;
        }
    }

    public sealed class TaskInvoker
    {
        readonly Ped ped;

        internal TaskInvoker(Ped ped)
        {
            this.ped = ped;
        }

        /// <summary>
        /// Plain stand-in: animations are the game's.
        /// </summary>
        public void PlayAnimation(string animDict, string animName, float speed, int duration, AnimationFlags flags)
        {
        }

        public void TurnTo(Entity target)
        {
            // The heading changes at once here, whereas the game gives the ped a task that turns
            // it over time.
            ped.Heading = Entity.HeadingOf(target.Position - ped.Position);
        }
    }

    public struct RelationshipGroup
    {
        public RelationshipGroup(int hash)
        {
            Hash = hash;
        }

        public int Hash { get; }

        public static implicit operator RelationshipGroup(int hash)
        {
            return new RelationshipGroup(hash);
        }
    }

    public sealed class Blip
    {
        readonly Entity owner;

        internal Blip(Entity owner)
        {
            this.owner = owner;
        }

        public BlipColor Color { get; set; }

        public BlipSprite Sprite { get; set; }

        public string Name { get; set; }

        public bool IsShortRange { get; set; }

        public void Delete()
        {
            World.Blips.Remove(this);
            if (owner.AttachedBlip == this)
            {
                owner.AttachedBlip = null;
            }
        }
    }
}
