// Заглушка движка Unity (стенд-ин, а не сам движок): камера, рендерер и материал без отрисовки,
// коллайдеры и лучи, звук без звука.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;

        internal Material()
        {
        }

        public Material(Material source)
        {
            color = source.color;
        }

        public override string ToString()
        {
            return "Material " + color;
        }
    }

    public class Renderer : Component
    {
        public Material material { get; set; } = new Material();
    }

    public class Sprite : Object
    {
    }

    public struct Ray
    {
        public Vector3 origin { get; private set; }
        public Vector3 direction { get; private set; }

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public abstract class Collider : Component
    {
        internal abstract bool Intersect(Ray ray, out float distance);
    }

    // Коробка по осям мира: в позиции трансформа, размером с его масштаб
    public class BoxCollider : Collider
    {
        internal override bool Intersect(Ray ray, out float distance)
        {
            Vector3 center = transform.position;
            Vector3 size = transform.lossyScale;
            float near = 0f;
            float far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float half = Math.Abs(size[i]) / 2f;
                float origin = ray.origin[i] - center[i];
                float dir = ray.direction[i];
                if (Math.Abs(dir) < 1e-7f)
                {
                    if (Math.Abs(origin) > half)
                    {
                        near = float.PositiveInfinity;
                    }
                    continue;
                }
                float t1 = (-half - origin) / dir;
                float t2 = (half - origin) / dir;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            // A ray that starts inside the box hits at distance 0, whereas Unity's Raycast ignores
            // colliders that contain the ray's origin.
            distance = near;
            return near <= far;
        }
    }

    public static class Physics
    {
        // Ближайший активный коллайдер на луче в пределах расстояния
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                float distance;
                if (collider.Intersect(ray, out distance) && distance <= maxDistance &&
                    (hitInfo.collider == null || distance < hitInfo.distance))
                {
                    hitInfo.collider = collider;
                    hitInfo.distance = distance;
                }
            }
            return hitInfo.collider != null;
        }
    }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }

        public float length
        {
            get { return (float)samples / frequency; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    // Звук не воспроизводится: источник только хранит своё состояние
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true until Pause or Stop, since nothing ends playback the way Unity
            // does when a non-looping clip finishes.
            isPlaying = clip != null;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0f;
        }

        /// <summary>
        /// The body is empty, so unlike Unity the clip is never played.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
        }
    }
}
