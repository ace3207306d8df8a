/*
 * Pools Fish tiles, which are deactivated under PoolParent when created and again when released.
 * Prepare must run before GetFreeItem. GetFreeItem does not check for an empty pool, so with no
 * free tile it reads index -1 and throws ArgumentOutOfRangeException.
 */
using System.Collections.Generic;
using UnityEngine;

public class TilePoolController : MonoBehaviour
{
    public Transform PoolParent;

    public GameObject TilePrefab;

    public List<MovingItem> _pool;

    public void Prepare(int size)
    {
        _pool = new List<MovingItem>();
        for (int i = 0; i < size; i++)
        {
            GameObject go = Instantiate(TilePrefab) as GameObject;
            // The prefab must carry a Fish component, or fish is null and Deactivate throws.
            Fish fish = go.GetComponent<Fish>();
            fish.Deactivate(PoolParent);
            _pool.Add(fish);
        }
    }

    public MovingItem GetFreeItem()
    {
        int i = _pool.Count - 1;
        MovingItem item = _pool[i];
        item.Activate();
        _pool.Remove(item);
        return item;
    }

    public void ReleaseItem(MovingItem itemToRealease)
    {
        itemToRealease.Deactivate(PoolParent);
        // Released tiles are appended, so the next GetFreeItem returns this same tile.
        _pool.Add(itemToRealease);
    }
}
