/*
 * Builds the level at Start. A LevelGeneratorSystem decides which doors are open, and a seeded
 * random generator picks a prefab and a quarter-turn rotation for each chunk of a square grid
 * spaced chunkSize apart. For each chunk it records machine spawn points and toggles the open and
 * closed door objects per side, mapping sides through the chunk's rotation. It then allocates a
 * SourceFlux prop at a fixed position and gathers and shuffles all spawn points. Finally it syncs
 * physics transforms so queries see the new colliders at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelGenerator : MonoBehaviour
{
    public List<GameObject> chunkPrefabs;
    public GameObject doorPrefab;
    /// <summary>
    /// Distance between chunk origins: chunk (layer, i) sits at (layer*90, 0, i*90).
    /// </summary>
    const float chunkSize = 90f;

    class Sector {
        public GameObject sector;
        public List<PositionAndRotation> machineSpawnPoints = new List<PositionAndRotation>();
    }

    struct PositionAndRotation {
        public Vec3f position;
        public Vec3f eulerRotation;
    }

    void Start()
    {
        PlaceSectors();
    }

    public unsafe void PlaceSectors()
    {
        Debug.Log("LevelGenerator::Start");

        LevelGeneratorSystem procgenSystem = new LevelGeneratorSystem();
        procgenSystem.generate(5, 5);

        Array2D<Sector> sectorData = new Array2D<Sector>(5, 5);

        // Fixed seed, so the same chunk choices and rotations come out every run.
        var localRnd = new System.Random(1234);
        for (int layer = 0; layer < procgenSystem.width; layer++) {
            for (int i = 0; i < procgenSystem.width; i++) {
                // Drawn before the prefab index, so changing the draw order changes every later
                // chunk.
                int rot = localRnd.Next(0, 4);
                Quaternion rotation = Quaternion.Euler(0f, rot * 90f, 0f);

                var chunkGO = UnityEngine.Object.Instantiate(
                    chunkPrefabs[localRnd.Next(chunkPrefabs.Count)],
                    (Vector3.right * layer + Vector3.forward * i) * chunkSize,
                    rotation,
                    transform
                );

                chunkGO.name = "chunk_" + i + "_" + layer;

                Sector sector = new Sector();
                sector.sector = chunkGO;

                // Record spawn points
                var spawns = chunkGO.transform.Find("MachineLocations");
                for (int spawn = 0; spawn < spawns.childCount; spawn ++) {
                    sector.machineSpawnPoints.Add(
                        new PositionAndRotation() {
                            position = spawns.GetChild(spawn).position,
                            eulerRotation = spawns.GetChild(spawn).eulerAngles
                        }
                    );
                }

                sectorData.set(i, layer, sector);

                // No, it's not exactly cleaner; however, it's rather clearer to see what happens to which.
                Direction north = (Direction)(rot%4);
                Direction south = (Direction)((2+rot)%4);
                Direction east = (Direction)((1+rot)%4);
                Direction west = (Direction)((3+rot)%4);
                setDoorOpen(chunkGO, "North", procgenSystem.getOpen(i, layer, north), north);
                setDoorOpen(chunkGO, "South", procgenSystem.getOpen(i, layer, south), south);
                setDoorOpen(chunkGO, "East",  procgenSystem.getOpen(i, layer, east),  east);
                setDoorOpen(chunkGO, "West",  procgenSystem.getOpen(i, layer, west),  west);
            }
        }

        // Create a SourceFlux machine in the level, for the player to interact with
        {
            World world = SystemHolder.instance.world;
            // Allocates a prop slot, fills in prototype, position and rotation, then lets
            // PropLogic.setupProp finish it.
            Prop* source_flux = world.get(world.props.allocate());
            source_flux->prototypeId = PropPrototypeId.SourceFlux;
            source_flux->position = new Vec3f(160.11237f,    0.079995155f,   154.47733f);
            source_flux->eulerRotation = Quaternion.identity.eulerAngles;

            PropLogic.setupProp(world, source_flux);
        }

        List<PositionAndRotation> availableMachineSpawns = new List<PositionAndRotation>();
        foreach(var sector in sectorData.data) {
            availableMachineSpawns.AddRange(sector.machineSpawnPoints);
        }
        SUtil.shuffle(availableMachineSpawns, localRnd);

        Physics.SyncTransforms();
    }

    /// <summary>
    /// Depth-first search returning the first descendant with the exact name, or null; the root
    /// itself is not checked.
    /// </summary>
    private static GameObject FindRecursive(GameObject obj, string name)
    {
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            GameObject child = obj.transform.GetChild(i).gameObject;
            if (child.name == name)
            {
                return child;
            }
            GameObject found = FindRecursive(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// Exactly one of the open and closed objects ends up active; both "Door.Open.&lt;side&gt;_0"
    /// and "Door.Closed.&lt;side&gt;_0" must exist in the chunk.
    /// </summary>
    void setDoorOpen(GameObject chunk, string side, bool open, Direction realSide) {
        FindRecursive(chunk, "Door.Open."   + side + "_0").SetActive(open);
        FindRecursive(chunk, "Door.Closed." + side + "_0").SetActive(!open);
    }
}
