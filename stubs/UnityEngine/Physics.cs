// Stand-in for the game engine's physics (UnityEngine), kept plain: bodies move by their velocity
// under gravity and rest on ground colliders (flat surfaces through a collider's position, facing
// its up); wheel colliders find the ground under them, hold the body up, push or brake it along
// their steered forward and grip it sideways, which turns it with a steered wheel. Trigger contacts
// are not computed: the host reports them (Host.Trigger).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class PhysicMaterial : Object {
		public float bounciness;
	}

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public float mass = 1;

		public void MovePosition(Vector3 position) => transform.position = position;
		public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
			switch (mode) {
				case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}
	}

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial material;

		/// <summary>Casts against this collider's surface: the plane through its position facing its up, hit from above.</summary>
		public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) {
			hit = new RaycastHit();
			Vector3 n = transform.up;
			float facing = Vector3.Dot(ray.direction, n);
			if (facing >= 0) return false;
			float t = Vector3.Dot(transform.position - ray.origin, n) / facing;
			if (t < 0 || t > maxDistance) return false;
			hit = new RaycastHit { point = ray.origin + ray.direction * t, normal = n, distance = t };
			return true;
		}
	}

	public class CapsuleCollider : Collider {
		public float height = 2, radius = 0.5f;
	}

	public struct WheelFrictionCurve {
		public float stiffness;
	}

	public struct WheelHit {
		public Vector3 point, normal;
		public Collider collider;
		public float sidewaysSlip;
	}

	public class WheelCollider : Collider {
		public float radius = 0.5f, suspensionDistance = 0.2f;
		public float motorTorque, brakeTorque, steerAngle;
		public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1 };
		public float rpm { get; private set; }
		public bool isGrounded { get; private set; }
		WheelHit groundHit;

		public bool GetGroundHit(out WheelHit hit) {
			hit = groundHit;
			return isGrounded;
		}

		internal void Step(Rigidbody body, float dt, List<Collider> grounds, int wheelCount) {
			isGrounded = false;
			RaycastHit best = new RaycastHit();
			Collider ground = null;
			foreach (Collider g in grounds)
				if (g.Raycast(new Ray(transform.position, -transform.up), out RaycastHit h, suspensionDistance + radius) && (ground == null || h.distance < best.distance)) {
					best = h;
					ground = g;
				}
			if (ground == null || !enabled) return;
			isGrounded = true;
			Physics.Support(body, best.normal, radius - best.distance);
			Vector3 forward = Quaternion.AngleAxis(steerAngle, transform.up) * transform.forward;
			body.velocity += forward * (motorTorque / radius / body.mass * dt);
			// The tyre's friction, its share of the body's weight, bounds how hard it brakes and grips.
			float weight = body.mass * Physics.gravity.magnitude / wheelCount;
			float along = Vector3.Dot(body.velocity, forward);
			body.velocity -= forward * (Mathf.Sign(along) * Mathf.Min(Mathf.Abs(along), Mathf.Min(brakeTorque / radius, weight) / body.mass * dt));
			along = Vector3.Dot(body.velocity, forward);
			rpm = along / (2 * Mathf.PI * radius) * 60;
			// Sideways grip: an impulse at the contact point stops its sliding across the wheel, as far as
			// that friction times the stiffness allows. Off the body's centre it also turns the body about
			// the ground's normal, the body's mass taken as spread over its wheels.
			Vector3 side = Vector3.Cross(best.normal, forward), r = best.point - body.transform.position;
			r -= best.normal * Vector3.Dot(r, best.normal);
			float inertia = body.mass * Mathf.Max(0.01f, Vector3.Dot(r, r)), arm = Vector3.Dot(Vector3.Cross(r, side), best.normal);
			float slide = Vector3.Dot(body.velocity + Vector3.Cross(body.angularVelocity, r), side);
			float limit = sidewaysFriction.stiffness * weight * dt;
			float impulse = Mathf.Clamp(-slide / (1 / body.mass + arm * arm / inertia), -limit, limit);
			body.velocity += side * (impulse / body.mass);
			body.angularVelocity += best.normal * (impulse * arm / inertia);
			groundHit = new WheelHit { point = best.point, normal = best.normal, collider = ground, sidewaysSlip = Vector3.Dot(body.velocity + Vector3.Cross(body.angularVelocity, r), side) };
		}
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		/// <summary>Enabled solid plain colliders on active scene objects with no body of their own.</summary>
		static List<Collider> Grounds() => Host.scene.Where(g => g.live && !HasBody(g.transform))
			.SelectMany(g => g.components.OfType<Collider>()).Where(c => c.GetType() == typeof(Collider) && c.enabled && !c.isTrigger).ToList();

		static bool HasBody(Transform t) => t != null && (t.GetComponent<Rigidbody>() || HasBody(t.parent));

		/// <summary>Lifts a body out of the ground by depth along the normal and stops it moving into it.</summary>
		internal static void Support(Rigidbody body, Vector3 normal, float depth) {
			if (depth <= 0) return;
			body.transform.position += normal * depth;
			float into = Vector3.Dot(body.velocity, normal);
			if (into < 0) body.velocity -= normal * into;
		}

		internal static void Step(float dt) {
			List<Collider> grounds = Grounds();
			foreach (Rigidbody body in Host.scene.Where(g => g.live).Select(g => g.GetComponent<Rigidbody>()).Where(b => b).ToList()) {
				body.velocity += gravity * dt;
				body.transform.position += body.velocity * dt;
				float turn = body.angularVelocity.magnitude * dt * Mathf.Rad2Deg;
				if (turn > 0) body.transform.rotation = Quaternion.AngleAxis(turn, body.angularVelocity) * body.transform.rotation;
				WheelCollider[] wheels = body.GetComponentsInChildren<WheelCollider>();
				foreach (WheelCollider w in wheels) w.Step(body, dt, grounds, wheels.Length);
				foreach (Collider g in grounds) {
					float height = Vector3.Dot(body.transform.position - g.transform.position, g.transform.up);
					if (height > -1) Support(body, g.transform.up, -height);
				}
			}
		}
	}
}
