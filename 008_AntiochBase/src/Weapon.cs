using Microsoft.Xna.Framework.Content;
using Ralrarex.Data;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Antioch.Base
{
	/// <summary>
	/// A weapon is a code-defined resource which allows the user to fire based on some accuracy, speed and amunition.
	/// </summary>
	public class Weapon
	{
		public string InventorySlot { get; protected set; }
		public string AmunitionSlot { get; protected set; }

		public Texture2D HudIcon { get; protected set; }

		public virtual void Update(EntityRecord Holder, bool FirePressed) { }
	}

	class Pistol : Weapon
	{
		internal Pistol (ContentManager Content)
		{
			InventorySlot = "Pistol";
			AmunitionSlot = "PistolAmmo";
			HudIcon = Content.Load<Texture2D>("demo/pistol");
		}

		int FireTimer = 0;

		/// <summary>
		/// Fires a shot every few ticks while the trigger is held.
		/// </summary>
		/// <param name="Holder"></param>
		public override void Update(EntityRecord Holder, bool FirePressed)
		{
			if (FirePressed)
			{
				// The first press fires at once (0 → -1). While held, a shot follows every 6 ticks
				// (reset to 5, fires below zero).
				--FireTimer;

				if (FireTimer < 0)
				{
					FireTimer = 5;
					BulletModule BM = Holder.Sim.GetModule<BulletModule>();
					// When the bullet module is missing the timer has already been reset, so the
					// next try comes 6 ticks later.
					if (BM == null) { return; }

					Vector2 Center = Holder.Position;
					Vector2 Direction = new Vector2((Holder.Facing == Facings.Right) ? 1 : -1, 0);
					// The direction is rotated by the holder's angle, so shots follow the entity's
					// rotation.
					Direction = Vector2.Transform(Direction, Matrix.CreateRotationZ(Holder.Angle));

					BM.FireBullet(Center, Direction, 80, BulletModule.BulletTarget.Enemy);
				}
			}
			else { FireTimer = 0; }
		}
	}
}
