// Stand-in for Unity's UnityEngine.Tilemaps: tiles by cell on a 1x1 grid; not Unity itself.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Tilemaps
{
    public class TileBase : ScriptableObject { }

    public class Tile : TileBase
    {
        public enum ColliderType { None, Grid }
        public ColliderType colliderType;
    }

    public class Tilemap : Behaviour
    {
        Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();
        public Color color = Color.white;
        [System.NonSerialized] internal int version;

        internal IEnumerable<KeyValuePair<Vector3Int, TileBase>> Cells => tiles;

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) tiles.Remove(position); else tiles[position] = tile;
            version++;
        }

        public T GetTile<T>(Vector3Int position) where T : TileBase => tiles.TryGetValue(position, out TileBase t) ? t as T : null;

        public void ClearAllTiles() { tiles.Clear(); version++; }

        // The smallest box holding every set cell.
        public BoundsInt cellBounds
        {
            get
            {
                // This is always the tight box of the current cells. Unity's cellBounds does not
                // shrink after tiles are removed until CompressBounds is called.
                if (tiles.Count == 0) return new BoundsInt();
                int x0 = tiles.Keys.Min(c => c.x), y0 = tiles.Keys.Min(c => c.y);
                return new BoundsInt(new Vector3Int(x0, y0, 0), new Vector3Int(tiles.Keys.Max(c => c.x) - x0 + 1, tiles.Keys.Max(c => c.y) - y0 + 1, 1));
            }
        }

        public Vector3Int WorldToCell(Vector3 world)
        {
            Vector3 p = transform.position, s = transform.lossyScale;
            return new Vector3Int(Mathf.FloorToInt((world.x - p.x) / s.x), Mathf.FloorToInt((world.y - p.y) / s.y), 0);
        }

        public Vector3 CellToWorld(Vector3Int cell)
        {
            Vector3 p = transform.position, s = transform.lossyScale;
            return new Vector3(p.x + cell.x * s.x, p.y + cell.y * s.y, p.z);
        }
    }
}
