/*
 * Holds two pools of equal size, one of collect particles and one of points labels, both created
 * by Prepare, which must run before any Get call because it creates the lists. Get calls take the
 * last element and return null when a pool is empty. Release calls deactivate an object and append
 * it, so the most recently released object is handed out first.
 */
using UnityEngine;
using System.Collections.Generic;

public class TaskParticlesPoolController : MonoBehaviour
{
    public Transform PoolParent;

    public GameObject ParticlePrefab;

    public GameObject ParticlePointsPrefab;

    public List<TaskParticle> _pool;

    public List<TaskParticlePoints> _poolPoints;

    public void Prepare(int size, TaskParticlesController controller, float scale)
    {
        // Each call to Prepare replaces both lists, so objects from earlier lists are no longer
        // reachable through this pool.
        _pool = new List<TaskParticle>();
        _poolPoints = new List<TaskParticlePoints>();

        for (int i = 0; i < size; i++)
        {
            //create particle
            GameObject particleObject = Instantiate(ParticlePrefab) as GameObject;
            TaskParticle particle = particleObject.GetComponent<TaskParticle>();
            // Each instance receives the controller, the shared pool parent and the board scale
            // before it enters the pool.
            particle.Init(controller, PoolParent, scale);
            _pool.Add(particle);

            //create points
            GameObject pointsObject = Instantiate(ParticlePointsPrefab) as GameObject;
            TaskParticlePoints particlePoints = pointsObject.GetComponent<TaskParticlePoints>();
            particlePoints.Init(controller, PoolParent, scale);
            _poolPoints.Add(particlePoints);
        }
    }

    public TaskParticle GetFreeItem()
    {
        int lastIndex = _pool.Count - 1;
        if (lastIndex >= 0)
        {
            TaskParticle taskParticle = _pool[lastIndex];
            // Only collect particles are activated when taken out; a points label is handed out
            // unchanged.
            taskParticle.Activate();
            // Taking from the end keeps checkout at one Count read; for example, with 3 free
            // particles, index 2 is taken and 2 remain.
            _pool.Remove(taskParticle);
            return taskParticle;
        }
        return null;
    }

    public TaskParticlePoints GetFreePointItem()
    {
        int lastIndex = _poolPoints.Count - 1;
        if (lastIndex >= 0)
        {
            TaskParticlePoints taskParticlePoints = _poolPoints[lastIndex];
            _poolPoints.Remove(taskParticlePoints);
            return taskParticlePoints;
        }
        return null;
    }

    public void ReleaseItem(TaskParticle itemToRealease)
    {
        itemToRealease.Deactivate();
        _pool.Add(itemToRealease);
    }

    public void ReleaseItem(TaskParticlePoints itemToRelease)
    {
        itemToRelease.Deactivate();
        _poolPoints.Add(itemToRelease);
    }
}
