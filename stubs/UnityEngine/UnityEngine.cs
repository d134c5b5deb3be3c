// Stand-in for the Unity engine, the host: the members the game calls, and Loop.RunFrame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine {
	public class Object {
		GameObject owner => this as GameObject ?? ((Component)this).gameObject;
		public T GetComponent<T>() => owner.components.OfType<T>().FirstOrDefault();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => owner.components.OfType<T>().Concat(owner.transform.children.Where(c => c.gameObject.activeSelf).SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
		public T GetComponentInParent<T>() where T : class => GetComponent<T>() ?? owner.transform.parent?.GetComponentInParent<T>();

		/// <summary>
		/// Removal happens at once in this stub, whereas Unity destroys objects at the end of the
		/// frame.
		/// </summary>
		public static void Destroy(Object obj) {
			(obj as Component)?.gameObject.components.Remove((Component)obj);
			if (obj is GameObject gameObject) {
				GameObject.scene.Remove(gameObject);
				gameObject.transform.children.ForEach(child => Destroy(child.gameObject));
			}
		}
	}

	public class GameObject : Object {
		internal static List<GameObject> scene = new();
		internal List<Component> components = new();
		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;

		public GameObject() {
			transform = AddComponent<Transform>();
			scene.Add(this);
		}

		public void SetActive(bool value) => activeSelf = value;

		public T AddComponent<T>() where T : Component, new() {
			T component = new T { gameObject = this };
			components.Add(component);
			component.Call("Awake");
			return component;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		internal bool alive => GameObject.scene.Contains(gameObject);
		internal void Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(this, null);
	}

	public class Behaviour : Component { public bool enabled = true; }
	public class MonoBehaviour : Behaviour { public void StartCoroutine(IEnumerator routine) => Loop.Resume(this, routine); }
	public record WaitForSeconds(float seconds);

	public static class Loop {
		static HashSet<MonoBehaviour> started = new();
		static List<(MonoBehaviour owner, IEnumerator routine, float wakeAt)> routines = new();

		public static void RunFrame() {
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour behaviour in GameObject.scene.Where(g => g.activeSelf).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList()) {
				if (behaviour.enabled && behaviour.alive) {
					if (started.Add(behaviour)) {
						behaviour.Call("Start");
					}
					// Every enabled behaviour gets exactly one FixedUpdate per frame, right before
					// its Update. Unity runs FixedUpdate at its own fixed rate, so it may run zero
					// or several times per frame.
					behaviour.Call("FixedUpdate");
					behaviour.Call("Update");
				}
			}
			foreach (var waiting in routines.FindAll(r => r.wakeAt <= Time.time)) {
				routines.Remove(waiting);
				Resume(waiting.owner, waiting.routine);
			}
		}

		internal static void Resume(MonoBehaviour owner, IEnumerator routine) {
			if (owner.alive && routine.MoveNext()) {
				routines.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0f)));
			}
		}
	}

	public class Transform : Component {
		internal List<Transform> children = new();
		public Transform parent { get; private set; }
		public Vector3 position;
		public Quaternion rotation = Quaternion.Euler(0f, 0f, 0f);
		public Vector3 forward => rotation * Vector3.forward;

		/// <summary>
		/// Positions are plain world values here, so children do not follow their parent's movement
		/// as they do in Unity.
		/// </summary>
		public void SetParent(Transform newParent) {
			parent?.children.Remove(this);
			parent = newParent;
			newParent?.children.Add(this);
		}
	}

	public record struct Vector3(float x, float y, float z) {
		public static readonly Vector3 forward = new(0f, 0f, 1f);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
	}

	public struct Quaternion {
		N.Quaternion q;
		public static Quaternion Euler(float x, float y, float z) => new() { q = N.Quaternion.CreateFromYawPitchRoll(y / Mathf.Rad2Deg, x / Mathf.Rad2Deg, z / Mathf.Rad2Deg) };
		public static Quaternion operator *(Quaternion a, Quaternion b) => new() { q = a.q * b.q };

		public static Vector3 operator *(Quaternion rotation, Vector3 v) {
			N.Vector3 r = N.Vector3.Transform(new N.Vector3(v.x, v.y, v.z), rotation.q);
			return new(r.X, r.Y, r.Z);
		}
	}

	public static class Mathf {
		public const float Rad2Deg = 57.29578f;
		public static float Atan2(float y, float x) => MathF.Atan2(y, x);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
		public static float MoveTowardsAngle(float current, float target, float maxDelta) => current + Math.Clamp(((target - current) % 360f + 540f) % 360f - 180f, -maxDelta, maxDelta);
	}

	public class Camera : Behaviour { public float fieldOfView = 60f; }
	public class Animator : Behaviour { }
	public static class Debug { public static void Log(object message) => Console.WriteLine(message); }

	public static class Time {
		internal static float time;
		/// <summary>
		/// A fixed 0.125 s per frame in this stub; in Unity it varies with the real frame time.
		/// </summary>
		public static float deltaTime => 0.125f;
	}

	public static class Input {
		public static Dictionary<string, float> axes = new();
		public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
	}

	public static class PlayerPrefs {
		static Dictionary<string, int> prefs = new();
		public static int GetInt(string key, int defaultValue) => prefs.GetValueOrDefault(key, defaultValue);
		public static void SetInt(string key, int value) => prefs[key] = value;
	}

	public enum RuntimePlatform { OSXPlayer, IPhonePlayer, LinuxPlayer }

	public static class Application {
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string bundleIdentifier = "program";
	}
}
