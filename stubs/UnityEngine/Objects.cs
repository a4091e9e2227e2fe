// Stand-in for the Unity engine's objects and components (UnityEngine): scene objects, their
// hierarchy and activity, and the components the game's scripts use. What a player would see or
// hear change is printed as a line (see Engine); sprites, clips and textures are blank placeholders
// that carry a name, and nothing is rendered.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        private string objectName;
        internal bool destroyed;

        public virtual string name {
            get => objectName;
            set => objectName = value;
        }

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        private static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        /// <summary>Destroys a GameObject and its children at the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.doomed.Add(obj);

        /// <summary>
        /// Copies a GameObject with its components and children; references that pointed inside the
        /// original point inside the copy.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object {
            var root = original as GameObject ?? ((Component) (Object) original).gameObject;
            var copies = new Dictionary<Object, Object>();
            foreach (var go in root.Tree()) {
                copies[go] = (Object) go.MemberwiseClone();
                foreach (var c in go.components) {
                    copies[c] = (Object) c.MemberwiseClone();
                }
            }
            foreach (var copy in copies.Values) {
                Repoint(copy, copies);
            }
            var rootCopy = (GameObject) copies[root];
            rootCopy.name = root.name + "(Clone)";
            rootCopy.transform.Detach(root.transform.position, root.transform.rotation);
            foreach (var copy in copies.Values) {
                if (copy is GameObject go) {
                    Engine.objects.Add(go);
                } else if (copy is MonoBehaviour b) {
                    b.started = b.live = false;
                }
            }
            Engine.Refresh(rootCopy);
            return (T) copies[original];
        }

        private static void Repoint(Object copy, Dictionary<Object, Object> copies) {
            const BindingFlags all = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var t = copy.GetType(); t != typeof(Object); t = t.BaseType) {
                foreach (var f in t.GetFields(all)) {
                    var value = f.GetValue(copy);
                    if (value is Object o && copies.TryGetValue(o, out var inside)) {
                        f.SetValue(copy, inside);
                    } else if (value is IList list && !(value is System.Array)) {
                        var newList = (IList) System.Activator.CreateInstance(value.GetType());
                        foreach (var item in list) {
                            newList.Add(item is Object io && copies.TryGetValue(io, out var itemInside) ? itemInside : item);
                        }
                        f.SetValue(copy, newList);
                    }
                }
            }
        }
    }

    public class GameObject : Object {
        internal List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name = "New Game Object") {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>The first active object of that name.</summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new() {
            var component = new T { gameObject = this };
            components.Add(component);
            Engine.Refresh(this);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>The components of this object and its children that are active in the hierarchy.</summary>
        public T[] GetComponentsInChildren<T>() => Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        public void SetActive(bool value) {
            if (active != value) {
                active = value;
                Engine.Say(name + (value ? ": shown" : ": hidden"));
                Engine.Refresh(this);
            }
        }

        internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    /// <summary>Position and rotation, local to the parent; the world values follow the parent.</summary>
    public class Transform : Component {
        private Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 position {
            // World position here ignores scale, since this Transform has none; Unity's also
            // applies the parents' scale.
            get => parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
            set => localPosition = parentTransform == null ? value : parentTransform.rotation.inverse * (value - parentTransform.position);
        }

        public Quaternion rotation {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : parentTransform.rotation.inverse * value;
        }

        public Transform parent {
            get => parentTransform;
            set => SetParent(value);
        }

        /// <summary>Changes the parent, keeping the world position and rotation.</summary>
        public void SetParent(Transform newParent) {
            var worldPosition = position;
            var worldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
            Engine.Refresh(gameObject);
        }

        internal void Detach(Vector3 worldPosition, Quaternion worldRotation) {
            parentTransform = null;
            localPosition = worldPosition;
            localRotation = worldRotation;
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo) {
            var turn = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.World) {
                rotation = turn * rotation;
            } else {
                localRotation = localRotation * turn;
            }
        }
    }

    public class Behaviour : Component {
        private bool isEnabled = true;

        public bool enabled {
            get => isEnabled;
            set {
                isEnabled = value;
                Engine.Refresh(gameObject);
            }
        }
    }

    /// <summary>A script: the engine sends it messages by name (see Engine).</summary>
    public class MonoBehaviour : Behaviour {
        internal bool started;
        internal bool live;

        /// <summary>Runs the coroutine to its first yield now; the frame loop resumes it.</summary>
        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public static void print(object message) => Debug.Log(message);
    }

    public class Animator : Behaviour {
        /// <summary>
        /// Only prints the trigger's name: no parameter is set and no animation state changes,
        /// unlike Unity's Animator.
        /// </summary>
        public void SetTrigger(string name) => Engine.Say(this.name + ": " + name);
    }

    public class AudioSource : Behaviour {
        public void PlayOneShot(AudioClip clip) => Engine.Say(name + ": plays " + clip?.name);
    }

    public class AudioClip : Object {
    }

    public class Sprite : Object {
    }

    public class RenderTexture : Object {
    }

    public class Material : Object {
        private readonly Dictionary<string, Matrix4x4> matrices = new Dictionary<string, Matrix4x4>();

        public Color color { get; set; } = Color.white;

        public void SetMatrix(string name, Matrix4x4 matrix) => matrices[name] = matrix;
        public Matrix4x4 GetMatrix(string name) => matrices.TryGetValue(name, out var matrix) ? matrix : default;
    }

    public class Renderer : Component {
        private bool shown = true;
        private Material ownMaterial;

        public bool enabled {
            get => shown;
            set {
                if (shown != value) {
                    Engine.Say(name + (value ? ": shown" : ": hidden"));
                }
                shown = value;
            }
        }

        public Material material => ownMaterial ??= new Material();
    }

    public class SpriteRenderer : Renderer {
        private Sprite shownSprite;

        public Sprite sprite {
            get => shownSprite;
            set {
                shownSprite = value;
                Engine.Say(name + ": " + value?.name);
            }
        }
    }

    public class TextMesh : Component {
        private string shownText;

        public string text {
            get => shownText;
            set {
                shownText = value;
                Engine.Say(name + ": " + value);
            }
        }
    }

    public static class Graphics {
        /// <summary>Stands in for the renderer: draws nothing.</summary>
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat) {
        }
    }
}

namespace UnityEngine.UI {
    public class Image : Behaviour {
        private float fill = 1f;

        public float fillAmount {
            get => fill;
            set => fill = Mathf.Clamp01(value);
        }
    }
}
