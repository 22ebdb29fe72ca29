// Stand-in for the game host's natives and ScriptHookVDotNet v3's GTA.Native: not the game. The natives
// whose effect the script reads act on the world in World.cs; the rest take their arguments and do
// nothing. Hash lists the natives that src/ calls.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA.Native
{
    public enum Hash : ulong
    {
        ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME,
        ATTACH_ENTITY_TO_ENTITY,
        BEGIN_TEXT_COMMAND_DISPLAY_HELP,
        END_TEXT_COMMAND_DISPLAY_HELP,
        FREEZE_ENTITY_POSITION,
        GET_NTH_CLOSEST_VEHICLE_NODE_ID,
        GET_RANDOM_INT_IN_RANGE,
        GET_VEHICLE_NODE_POSITION,
        HAS_STREAMED_TEXTURE_DICT_LOADED,
        IS_VEHICLE_NODE_ID_VALID,
        REQUEST_STREAMED_TEXTURE_DICT,
        SET_ENTITY_COLLISION,
        SET_ENTITY_INVINCIBLE,
        SET_ENTITY_NO_COLLISION_ENTITY,
        SET_VEHICLE_COLOURS,
        SET_VEHICLE_DEFORMATION_FIXED,
        SET_VEHICLE_ENGINE_HEALTH,
        SET_VEHICLE_EXTRA_COLOURS,
        SET_VEHICLE_FIXED,
        SET_VEHICLE_MOD,
        SET_VEHICLE_MOD_KIT,
        SET_VEHICLE_PETROL_TANK_HEALTH,
        TASK_GO_STRAIGHT_TO_COORD,
        TASK_START_SCENARIO_IN_PLACE,
        TASK_VEHICLE_DRIVE_TO_COORD_LONGRANGE,
        VDIST2
    }

    public class InputArgument
    {
        internal readonly object Value;

        InputArgument(object value)
        {
            Value = value;
        }

        public static implicit operator InputArgument(int value) => new InputArgument(value);
        public static implicit operator InputArgument(float value) => new InputArgument(value);
        public static implicit operator InputArgument(bool value) => new InputArgument(value);
        public static implicit operator InputArgument(string value) => new InputArgument(value);
        public static implicit operator InputArgument(Entity value) => new InputArgument(value);
        public static implicit operator InputArgument(OutputArgument value) => new InputArgument(value);
    }

    public class OutputArgument
    {
        internal object Value;

        public T GetResult<T>()
        {
            return (T)Value;
        }
    }

    public static class Function
    {
        /// <summary>
        /// The road network is a plain grid: a node every NodeSpacing units along X and Y.
        /// </summary>
        const float NodeSpacing = 10f;
        static readonly Random random = new Random();
        static readonly List<Vector3> nodes = new List<Vector3>();
        static readonly HashSet<string> textureDicts = new HashSet<string>();
        static string helpText;

        public static void Call(Hash hash, params InputArgument[] arguments)
        {
            Invoke(hash, arguments);
        }

        public static T Call<T>(Hash hash, params InputArgument[] arguments)
        {
            object result = Invoke(hash, arguments);
            return result == null ? default : (T)Convert.ChangeType(result, typeof(T));
        }

        static object Invoke(Hash hash, InputArgument[] a)
        {
            switch (hash)
            {
                case Hash.FREEZE_ENTITY_POSITION:
                    EntityAt(a, 0).IsPositionFrozen = (bool)a[1].Value;
                    return null;
                case Hash.ATTACH_ENTITY_TO_ENTITY:
                    Entity child = EntityAt(a, 0);
                    child.AttachedTo = EntityAt(a, 1);
                    child.AttachOffset = VectorAt(a, 3);
                    child.AttachRotation = VectorAt(a, 6);
                    return null;
                case Hash.GET_RANDOM_INT_IN_RANGE:
                    return random.Next(IntAt(a, 0), IntAt(a, 1));
                case Hash.GET_NTH_CLOSEST_VEHICLE_NODE_ID:
                    return NthClosestNode(VectorAt(a, 0), IntAt(a, 3));
                case Hash.IS_VEHICLE_NODE_ID_VALID:
                    return IsNode(IntAt(a, 0));
                case Hash.GET_VEHICLE_NODE_POSITION:
                    int node = IntAt(a, 0);
                    ((OutputArgument)a[1].Value).Value = IsNode(node) ? nodes[node - 1] : Vector3.Zero;
                    return null;
                case Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP:
                    helpText = "";
                    return null;
                case Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME:
                    // The game takes at most 99 characters a component.
                    string text = (string)a[0].Value;
                    helpText += text.Substring(0, System.Math.Min(99, text.Length));
                    return null;
                case Hash.END_TEXT_COMMAND_DISPLAY_HELP:
                    Host.HelpText = helpText;
                    return null;
                case Hash.REQUEST_STREAMED_TEXTURE_DICT:
                    textureDicts.Add((string)a[0].Value);
                    return null;
                case Hash.HAS_STREAMED_TEXTURE_DICT_LOADED:
                    // Here a dictionary counts as loaded as soon as it is requested, so a wait
                    // loop on this native ends at once. In the game, streaming takes time.
                    return textureDicts.Contains((string)a[0].Value);
                case Hash.TASK_VEHICLE_DRIVE_TO_COORD_LONGRANGE:
                    Entity vehicle = EntityAt(a, 1);
                    // The driver in a[0], the driving style and the stop range are ignored here.
                    // The vehicle itself takes the target and moves straight, not along roads as
                    // in the game.
                    vehicle.Target = VectorAt(a, 2);
                    vehicle.Speed = Convert.ToSingle(a[5].Value);
                    return null;
                case Hash.TASK_GO_STRAIGHT_TO_COORD:
                    Ped ped = (Ped)EntityAt(a, 0);
                    ped.LeaveVehicle();
                    ped.Target = VectorAt(a, 1);
                    ped.Speed = Convert.ToSingle(a[4].Value);
                    return null;
                case Hash.VDIST2:
                    return (VectorAt(a, 0) - VectorAt(a, 3)).LengthSquared();
                default:
                    return null;
            }
        }

        static bool IsNode(int id)
        {
            return id >= 1 && id <= nodes.Count;
        }

        static int IntAt(InputArgument[] a, int index)
        {
            return Convert.ToInt32(a[index].Value);
        }

        static Vector3 VectorAt(InputArgument[] a, int index)
        {
            return new Vector3(Convert.ToSingle(a[index].Value), Convert.ToSingle(a[index + 1].Value), Convert.ToSingle(a[index + 2].Value));
        }

        /// <summary>
        /// An entity argument is the entity itself or its handle.
        /// </summary>
        static Entity EntityAt(InputArgument[] a, int index)
        {
            return a[index].Value as Entity ?? World.ByHandle(IntAt(a, index));
        }

        /// <summary>
        /// Registers the nth closest grid node to the position (1 is the closest), at its height, and
        /// returns its id.
        /// </summary>
        static int NthClosestNode(Vector3 position, int nth)
        {
            int reach = (int)System.Math.Sqrt(nth) + 2;
            float x = MathF.Round(position.X / NodeSpacing);
            float y = MathF.Round(position.Y / NodeSpacing);
            List<Vector3> near = new List<Vector3>();
            for (int dx = -reach; dx <= reach; dx++)
            {
                for (int dy = -reach; dy <= reach; dy++)
                {
                    near.Add(new Vector3((x + dx) * NodeSpacing, (y + dy) * NodeSpacing, position.Z));
                }
            }
            // Each call appends a new node, so the same grid point asked for twice gets two ids;
            // in the game node ids stay fixed. The node also keeps the query's Z rather than a
            // road height.
            nodes.Add(near.OrderBy(node => (node - position).LengthSquared()).ElementAt(System.Math.Max(nth, 1) - 1));
            return nodes.Count;
        }
    }
}
