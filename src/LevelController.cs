/*
 * Builds an endless road by recycling LevelTile objects along the Z axis. Start gathers the child
 * tiles, clones each into a pool, and parks them all out of view through resetLevel. While the
 * game is starting or running, Update appends tiles until the newest one starts 250 units ahead of
 * the car, and returns tiles behind the camera's near limit to the pool. activeTiles holds placed
 * tiles in road order and usableTiles holds the idle pool. A tile type repeats a random number of
 * times, then switches to a type the last tile allows next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelController : MonoBehaviour
{
    #region Variables
    public Vector3 SkyBoxPosion = Vector3.one;
    public Vector3 SkyBoxScale = Vector3.one;
    public Vector3 SkyBoxRotation = Vector3.one;
    public Texture2D lightmapTexture;
    public Texture2D skyboxTexture;
    public Color fogColor;
    public float FogDensity;
    public LightProbes lightprobes;
    public HSVSettings hsvSettings;
    public Transform lightZoneTransform;
    public Transform darkZoneTransform;
    public List<LevelTile> activeTiles;
    public List<LevelTile> usableTiles;
    private static LevelController _instance;
    /// <summary>
    /// Counts tiles of the current type placed since the last switch; it is compared against
    /// totalRepeatCount.
    /// </summary>
    private int currentRepeatCount;
    private Transform _carTransform;
    /// <summary>
    /// After each placement this holds the newest tile's start Z, not its far end.
    /// </summary>
    private float currentZEnd = -20f;
    private int totalRepeatCount;

    #endregion

    public Color adjustedColor(Color originalColor)
    {
        return originalColor;
    }

    private LevelTile getLastTile()
    {
        return this.activeTiles[this.activeTiles.Count - 1];
    }

    /// <summary>
    /// Random.Range on ints excludes the upper bound, hence the +1: minRepeat 2 and maxRepeat 4
    /// give 2, 3 or 4. The counter is zeroed here and then incremented by prepareNewTile, so the
    /// switching tile counts as the first repeat.
    /// </summary>
    private LevelTile getNextTile()
    {
        if (this.activeTiles.Count == 0)
        {
            return this.usableTiles[0];
        }
        LevelTile lastTile = this.getLastTile();
        if (this.currentRepeatCount < this.totalRepeatCount)
        {
            return this.getUsableTileWithType(lastTile.tileType);
        }
        LevelTile nextTile = this.getNextTilewithTypes(lastTile.nextTileTypes);
        if (nextTile == null)
        {
            nextTile = this.getUsableTileWithType(lastTile.tileType);
        }
        this.totalRepeatCount = UnityEngine.Random.Range(nextTile.minRepeat, nextTile.maxRepeat + 1);
        this.currentRepeatCount = 0;
        return nextTile;
    }

    /// <summary>
    /// Shuffles the array in place, which reorders the last tile's own nextTileTypes, then tries
    /// the types in that order. Pooled tiles are preferred; otherwise a matching active tile is
    /// cloned into the pool. Returns null if no listed type exists.
    /// </summary>
    private LevelTile getNextTilewithTypes(int[] tileTypes)
    {
        for (int i = 0; i < tileTypes.Length; i++)
        {
            int swapped = tileTypes[i];
            int index = UnityEngine.Random.Range(i, tileTypes.Length);
            tileTypes[i] = tileTypes[index];
            tileTypes[index] = swapped;
        }
        foreach (int tileType in tileTypes)
        {
            foreach (LevelTile tile in this.usableTiles)
            {
                if (tile.tileType == tileType)
                {
                    return tile;
                }
            }
        }
        foreach (LevelTile tile in this.activeTiles)
        {
            foreach (int tileType in tileTypes)
            {
                if (tile.tileType == tileType)
                {
                    GameObject clone = UnityEngine.Object.Instantiate<GameObject>(tile.gameObject);
                    clone.name = tile.name;
                    clone.transform.SetParent(base.transform, false);
                    this.usableTiles.Add(clone.GetComponent<LevelTile>());
                    return clone.GetComponent<LevelTile>();
                }
            }
        }
        return null;
    }

    private LevelTile getUsableTileWithType(int tileType)
    {
        foreach (LevelTile tile in this.usableTiles)
        {
            if (tile.tileType == tileType)
            {
                return tile;
            }
        }
        foreach (LevelTile tile in this.activeTiles)
        {
            if (tile.tileType == tileType)
            {
                GameObject clone = UnityEngine.Object.Instantiate<GameObject>(tile.gameObject);
                clone.name = tile.name;
                clone.transform.SetParent(base.transform, false);
                this.usableTiles.Add(clone.GetComponent<LevelTile>());
                return clone.GetComponent<LevelTile>();
            }
        }
        return null;
    }

    /// <summary>
    /// The new tile starts where the previous last tile started plus that tile's length; for
    /// example, a first tile at -20 with length 50 puts the next one at 30.
    /// </summary>
    private void prepareNewTile()
    {
        LevelTile tile = this.getNextTile();
        this.currentRepeatCount++;
        this.usableTiles.Remove(tile);
        if (this.activeTiles.Count > 0)
        {
            this.currentZEnd = this.activeTiles[this.activeTiles.Count - 1].tileLength + this.currentZEnd;
        }
        else
        {
            this.currentZEnd = -20f;
        }
        this.activeTiles.Add(tile);
        tile.transform.position = new Vector3(0f, -0.01f, this.currentZEnd);
    }

    /// <summary>
    /// Parks every tile at Z -2000, out of view.
    /// </summary>
    public void resetLevel()
    {
        foreach (LevelTile tile in this.activeTiles)
        {
            this.usableTiles.Add(tile);
        }
        this.activeTiles.Clear();
        foreach (LevelTile tile in this.usableTiles)
        {
            tile.transform.position = new Vector3(0f, -0.01f, -2000f);
        }
        this.currentZEnd = 0f;
    }

    private void Start()
    {
        RenderSettings.fogMode = FogMode.Exponential;
        RenderSettings.fogColor = fogColor;
        RenderSettings.fogDensity = FogDensity; 

        if (this.lightmapTexture != null)
        {
            base.gameObject.AddComponent<LightProbeGroup>();

            LightmapData[] lightmapData = new LightmapData[1];
            lightmapData[0] = new LightmapData();
            lightmapData[0].lightmapFar = this.lightmapTexture;

            LightmapSettings.lightProbes = lightprobes;
            LightmapSettings.lightmapsMode = LightmapsMode.NonDirectional;
            LightmapSettings.lightmaps = lightmapData;
        }
        // Update reads this cached transform, so CarController must exist when Start runs.
        this._carTransform = CarController.instance.transform;
        List<LevelTile> clones = new List<LevelTile>();
        foreach (LevelTile tile in base.GetComponentsInChildren<LevelTile>())
        {
            this.usableTiles.Add(tile);
        }
        // Each original tile gets max(maxRepeat, 2) clones. The clones are added after the loop
        // because usableTiles cannot change while it is being enumerated.
        foreach (LevelTile tile in this.usableTiles)
        {
            int copies = Mathf.Max(tile.maxRepeat, 2);
            for (int j = 0; j < copies; j++)
            {
                GameObject clone = UnityEngine.Object.Instantiate<GameObject>(tile.gameObject);
                clone.name = tile.name;
                clone.transform.SetParent(base.transform, false);
                clones.Add(clone.GetComponent<LevelTile>());

                Debug.Log("obj2NGUI_pos=" + clone.transform.localPosition);
            }
        }
        foreach (LevelTile tile in clones)
        {
            this.usableTiles.Add(tile);
        }
        this.resetLevel();
    }

    private void Update()
    {
        if ((GameController.gameStatus == GameStatus.INGAME) || (GameController.gameStatus == GameStatus.STARTING))
        {
            if (CarController.instance != null)
            {
                while (this.currentZEnd < (this._carTransform.position.z + 250f))
                {
                    this.prepareNewTile();
                }
                // At least one tile always stays active so that getLastTile has something to read.
                while ((this.activeTiles.Count > 1) && ((this.activeTiles[0].transform.position.z + this.activeTiles[0].tileLength) < CameraController.instance.cameraNearLimit))
                {
                    this.usableTiles.Add(this.activeTiles[0]);
                    this.activeTiles.RemoveAt(0);
                }
            }
        }
    }

    public static LevelController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (LevelController)FindObjectOfType(typeof(LevelController));
            }
            return _instance;
        }
    }
}
