/*
 * Runs the Box2D world for the simulation, moves entities along waypoint chains for MoveEntity
 * script nodes, and hands contacts to Physics components. BeginSimulation must run first: it
 * builds a fresh World with zero gravity and attaches the ContactListener. Each Update advances
 * the movers, steps the world, reapplies map gravity to every body, delivers the collected
 * contacts, limits actor rotation and checks crushing, then copies body positions back to their
 * entities.
 */
using System;
using System.Collections.Generic;
using DraveTo;
using Ralrarex.Data;
using Ralrarex.Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Box2D.XNA;
using Ralrarex.Data.Dynamics;
using Ralrarex.Math;

namespace DraveTo
{
	public class PhysicsModule : Module
	{
		/// <summary>
		/// Null until BeginSimulation; RayCast and CreateJoint use it.
		/// </summary>
		public World PhysicsSimulator;
		private Settings _settings;

		public List<ActorPhysics> Actors = new List<ActorPhysics>();
		ContactListener ContactListener = new ContactListener();

		/// <summary>
		/// At most one mover per entity; Delay counts Update calls, not seconds.
		/// </summary>
		private class Mover
		{
			public Scripts.MoveEntity Originator;
			public ScriptPayload Payload;
			public EntityRecord Entity;
			public Waypoint Destination;
			public int Delay;
		}

		private List<Mover> Movers = new List<Mover>();

		public PhysicsModule(Settings settings)
		{
			_settings = settings;
		}

		public void AddMover(Scripts.MoveEntity Node, ScriptPayload Payload)
		{
			// Only the configured Target is type-checked; if the entity resolved for the payload
			// is null, the mover is dropped on the next Update.
			if (Node.ReferenceTerminals[0].Target is EntityRecord)
			{
				EntityRecord Entity = Node.ReferenceTerminals[0].GetTarget(Payload) as EntityRecord;
				Mover EntityMover = null;
				foreach (Mover m in Movers)
				{
					// Comparison is by object identity, bypassing any overloaded equality.
					if ((object)m.Entity == (object)Entity)
						EntityMover = m;
				}
				if (EntityMover == null)
				{
					EntityMover = new Mover() { Entity = Entity };
					Movers.Add(EntityMover);
				}
				
				// An existing mover is redirected to the new node and destination, and any pause
				// it was waiting out is cancelled.
				EntityMover.Originator = Node;
				EntityMover.Payload = Payload;
				// A target that is not a Waypoint leaves Destination null; the mover is then
				// dropped on the next Update without firing output 1.
				EntityMover.Destination = Node.ReferenceTerminals[1].GetTarget(Payload) as Waypoint;
				EntityMover.Delay = 0;
				Node.OutputTerminals[0].Fire(Payload, -1);
			}
		}

		/// <summary>
		/// Removes every mover for that object; the index only advances when nothing was removed at
		/// it.
		/// </summary>
		public void ForgetMover(ScriptNode Entity)
		{			
			for (int i = 0; i < Movers.Count; )
			{
				if ((object)Entity == (object)Movers[i].Entity)
				{
					Movers.RemoveAt(i);
					continue;
				}
				i++;
			}
		}

		public override void BeginSimulation()
		{
			ContactListener.Clear();
			Actors.Clear();
			Movers.Clear();
			// Gravity is zero here because it is set per body in each Update; the second argument
			// lets bodies sleep.
			PhysicsSimulator = new World(Vector2.Zero, true);
			PhysicsSimulator.ContinuousPhysics = true;
			PhysicsSimulator.WarmStarting = true;
			PhysicsSimulator.ContactListener = ContactListener;
		}

		public class RayCastResult
		{
			public bool Hit;
			public Physics PhysicsComponent;
			public Vector2 Point;
			public Vector2 Normal;
		}

		/// <summary>
		/// A fixture the filter rejects returns -1, so the ray passes through it; an accepted one
		/// clips the ray at its fraction, so the nearest accepted hit is kept. The filter may
		/// receive null when a body has no Physics user data.
		/// </summary>
		float RayCastCallback(Fixture fixture, Vector2 point, Vector2 normal, float fraction, RayCastResult result, Func<Physics, bool> Filter)
		{
			if (Filter(fixture.GetBody().GetUserData() as Physics))
			{
				result.Hit = true;
				result.PhysicsComponent = fixture.GetBody().GetUserData() as Physics;
				result.Normal = normal;
				result.Point = point;
			}
			else return -1;

			return fraction;
		}

		public RayCastResult RayCast(Vector2 Start, Vector2 End, Func<Physics, bool> Filter)
		{
			RayCastResult Result = new RayCastResult();
			// When no fixture is accepted, Result comes back with Hit false and zero Point and
			// Normal.
			PhysicsSimulator.RayCast((fixture, point, normal, fraction) => { return RayCastCallback(fixture, point, normal, fraction, Result, Filter); }, Start, End);
			return Result;
		}

		public void CreateJoint(Dynamic Joint)
		{
			var JointDef = Joint.GetJointDef();
			// A Dynamic that cannot yet build a definition gets no joint, and its Joint field is
			// left as it was.
			if(JointDef == null) return;
			Joint.Joint = PhysicsSimulator.CreateJoint(JointDef);
		}

		public override void Update(float ElapsedSeconds)
		{
			if(Sim.SupressPhysics) return;	// For debugging.

			for (int i = 0; i < Movers.Count; )
			{
				Mover Mover = Movers[i];

				if (Mover.Destination == null)
				{
					Movers.RemoveAt(i);
					continue;
				}

				if (Mover.Entity == null)
				{
					Movers.RemoveAt(i);
					continue;
				}

				// Pauses are counted in Update calls, decremented once each.
				if (Mover.Delay > 0)
				{
					Mover.Delay--;
					i++;
					continue;
				}

				Physics PhysComp = Mover.Entity.GetComponent<Physics>();

				Vector2 dp = Mover.Destination.Position - Mover.Entity.Position;
				// Seconds needed at Speed: a distance of 10 at speed 5 gives t = 2.
				float t = dp.Length() / Mover.Originator.Speed;
				// Arrival is less than one 60 Hz frame away: a distance of 0.05 at speed 5 gives t
				// = 0.01, below 0.0167, so the entity snaps to the waypoint.
				if (t < 1.0f / 60.0f)
				{
					if (PhysComp != null)
					{
						PhysComp.PhysicsBody.SetLinearVelocity(Vector2.Zero);
						PhysComp.PhysicsBody.SetAngularVelocity(0);
						PhysComp.PhysicsBody.Position = Mover.Destination.Position;
						PhysComp.PhysicsBody.Rotation = Mover.Destination.Angle;
						PhysComp.PhysicsBody.SetAwake(true);
					}

					Mover.Entity.Position = Mover.Destination.Position;
					Mover.Entity.Angle = Mover.Destination.Angle;

					// The reached waypoint's Pause becomes the wait, and its first reference names
					// the next waypoint.
					Mover.Delay = Mover.Destination.Pause;
					Mover.Destination = Mover.Destination.ReferenceTerminals[0].Target as Waypoint;

					if (Mover.Destination == null)
					{
						Movers.RemoveAt(i);
						// Output 1 of the MoveEntity node fires when the chain ends.
						Mover.Originator.OutputTerminals[1].Fire(Mover.Payload, -1);
						continue;
					}
					i++;
					continue;	// We'll get spurious results, so let's wait till next frame.
				}
				dp.Normalize();
				// Velocity of length Speed pointing at the destination.
				dp *= Mover.Originator.Speed;

				float da = Angle.Delta(Mover.Entity.Angle, Mover.Destination.Angle);
				// Turns in the same time t as the move: an angle delta of 1 over t = 2 gives 0.5
				// per second.
				float AngularVelocity = da / t;

				if (PhysComp != null)
				{
					PhysComp.PhysicsBody.SetLinearVelocity(dp);
					PhysComp.PhysicsBody.SetAngularVelocity(AngularVelocity);
				}
				else
				{
					// Without a body, one 60th of a second of motion is applied per Update,
					// whatever ElapsedSeconds is.
					Mover.Entity.Position += dp / 60.0f;
					Mover.Entity.Angle += AngularVelocity / 60.0f;
				}
				i++;
			}

			// Steps with 10 velocity and 3 position iterations.
			PhysicsSimulator.Step(ElapsedSeconds, 10, 3);
			PhysicsSimulator.ClearForces();
			// Map gravity is applied to every body on each update before the contacts, so gravity
			// that a contact sets, such as by the SetGravity node, overrides it for the next step.
			if (Sim.MapHeader != null)
			{
				for (Body BodyRef = PhysicsSimulator.GetBodyList(); BodyRef != null; BodyRef = BodyRef.GetNext())
				{
					Physics Physics = BodyRef.GetUserData() as Physics;
					if (Physics != null)
					{
						// Map gravity is direction times force: the default header gives (0,-1) *
						// 160 = (0,-160).
						Physics.SetGravity(Sim.MapHeader.Gravity * Sim.MapHeader.GravityForce);
					}
					else
					{
						BodyRef.Gravity = Sim.MapHeader.Gravity * Sim.MapHeader.GravityForce;
					}
				}
			}

			// Runs after gravity is reset, so gravity set by contact handlers takes effect on the
			// next step.
			ProcessContacts();

			// Detect actors for preventing certain rotations.
			for (int i = 0; i < Actors.Count; i++ )
			{
				if (Actors[i].PreventRotation)
				{
					// With near-zero gravity there is no down direction, so rotation is left
					// alone.
					if (!Actors[i].Gravity.LengthSquared().AlmostZero())
					{
						// For gravity straight down, (0,-1), the desired angle is 0.
						float Desired = -Vector.AngleBetweenVectors(Actors[i].Gravity, new Vector2(0, -1));
						Desired = Angle.Normalize(Desired);
						float rot = Angle.Delta(Angle.Normalize(Actors[i].PhysicsBody.Rotation), Desired);
						if (rot > 0.2f) rot = 0.2f;		// Let's dampen things a bit
						if (rot < -0.2f) rot = -0.2f;	// Let's dampen things a bit
																// If we don't dampen it with high enough gravity values, actors start doing backflips :(
						Actors[i].PhysicsBody.Rotation += rot;
					}
				}
				Actors[i].ProcessContacts();
				// Fires output 1 on every Update while CrushForce stays above CrushThreshold, with
				// a payload carrying the actor and its entity.
				if (Actors[i].CrushForce > Actors[i].CrushThreshold)
				{
					Actors[i].OutputTerminals[1].Fire(
						new ScriptPayload()
						{
							SenderRef = Actors[i].Me,
							Physics = Actors[i],
						});
				}
			}

			// Fix other entities that we aren't tracking.
			for (Body BodyRef = PhysicsSimulator.GetBodyList(); BodyRef != null; BodyRef = BodyRef.GetNext())
			{
				// Covers every body whose Physics component has an owning entity, not just actors.
				Physics Physics = BodyRef.GetUserData() as Physics;
				if (Physics != null && Physics.Me != null)
				{
					Physics.Me.Position = BodyRef.Position;
					Physics.Me.Angle = BodyRef.GetAngle();
				}
			}
		}

		/// <summary>
		/// Hard contacts go to both bodies with opposite normals. Sensor overlaps go to the sensor
		/// side only, with zero normal and position, on every Update for as long as they last. A
		/// CenterSensor polygon counts an overlap only while the other body's position lies inside
		/// it.
		/// </summary>
		void ProcessContacts()
		{
			// Process our hard contacts
			foreach (ContactPoint Contact in ContactListener._points)
			{
				Physics A = Contact.fixtureA.GetBody().GetUserData() as Physics;
				Physics B = Contact.fixtureB.GetBody().GetUserData() as Physics;

				// Both bodies of every contact must carry a Physics component as user data;
				// otherwise this throws.
				if (A == null || B == null)
					throw new InvalidProgramException("How did this happen?");

				A.OnContact(B, Contact.normal, Contact.position);
				B.OnContact(A, -Contact.normal, Contact.position);
			}
			// Process our trigger contacts
			foreach (SensorContact Contact in ContactListener.SensorContacts)
			{
				Physics A = Contact.SensorFixture.GetBody().GetUserData() as Physics;
				Physics B = Contact.TriggerFixture.GetBody().GetUserData() as Physics;

				if (A == null || B == null)
					throw new InvalidProgramException("How did this happen?");

				bool Deliver = true;
				{
					var Polygon = A as PolygonPhysics;
					if (Polygon != null && Polygon.PhysicsType == PolygonPhysicsType.CenterSensor)
					{
						Deliver = Polygon.TestPoint(B.PhysicsBody.GetPosition());
					}
				}

				if (Deliver)
				{
					A.OnContact(B, Vector2.Zero, Vector2.Zero);
				}
			}
			
			// Hard contacts are cleared for the next step; sensor overlaps stay until EndContact
			// removes them.
			this.ContactListener._points.Clear();
		}
	}
}
