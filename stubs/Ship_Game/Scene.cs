// Stand-in for the host game's scene (its 3D objects, lights and particles): plain holders, nothing is drawn.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Ship_Game
{
    public interface ISceneObject
    {
    }

    public class SceneObject : ISceneObject
    {
        public BoundingSphere WorldBoundingSphere;
    }

    public class SceneObjectManager
    {
        public List<ISceneObject> Objects = new List<ISceneObject>();

        public void Remove(ISceneObject obj)
        {
            Objects.Remove(obj);
        }
    }

    public class SceneInterface
    {
        public SceneObjectManager ObjectManager = new SceneObjectManager();
    }

    public class PointLight
    {
        public Matrix World;
        public Vector3 DiffuseColor;
        public float Radius;
        public float Intensity;
        public bool Enabled;
    }

    public class ParticleSystem
    {
        public void AddParticleThreadB(Vector3 position, Vector3 velocity)
        {
        }
    }

    public static class ExplosionManager
    {
        /// <summary>
        /// Has an empty body, so no explosion is shown.
        /// </summary>
        public static void AddExplosionNoFlames(Vector3 Position, float radius, float intensity, float duration)
        {
        }
    }
}
