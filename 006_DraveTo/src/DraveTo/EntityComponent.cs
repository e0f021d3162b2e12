/*
 * Lets a script node belong to an entity record. It keeps the owning record, offsets its world
 * position by that record's position, and forwards Initialize and Destroy to empty virtual hooks
 * that subclasses override.
 */
using Ralrarex.Data;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.ComponentModel;
namespace DraveTo
{
	public class EntityComponent : ScriptNode, EntityElement, MapElement
	{
		[Browsable(false)]
		[ContentSerializerIgnore]
		public EntityRecord Me { get; set; }

		protected override Vector2 _getWorldPosition()
		{
			// With no owner, the local position is treated as the world position.
			return Me == null ? Position : Me.Position + Position;
		}

		public virtual void _Initialize(ContentManager Content)
		{

		}

		public virtual void _Destroy()
		{

		}

		public void SetOwner(EntityRecord E)
		{
			Me = E;
		}

		public bool PointInside(Vector2 point)
		{
			Vector2 Dim = GetDimensions();
			// The box is centred on Position and sized by GetDimensions. Left and top edges count
			// as inside, right and bottom do not, and the owner's position is not added.
			Vector2 TopLeft = Position - Dim / 2;
			if (point.X >= TopLeft.X && point.X < TopLeft.X + Dim.X && point.Y >= TopLeft.Y && point.Y < TopLeft.Y + Dim.Y)
				return true;
			else return false;
		}

		public Selection.Types SelectionType()
		{
			return Selection.Types.EntityElement;
		}

		EntityElement EntityElement.Clone()
		{
			return (EntityElement)this.Clone();
		}

		public void Initialize(EntityRecord Self, ContentManager Content)
		{
			Me = Self;
			_Initialize(Content);
		}

		public void Destroy()
		{
			_Destroy();
		}

		/// <summary>
		/// Re-instantiates this DynamicObject to the original property's 
		/// specification. Useful in gameplay where objects cannot simply be discarded.
		/// </summary>
		public virtual void Reset(EntityComponent To)
		{
			// The owner is saved and restored around CopyProperties, so copying another
			// component's values leaves this one attached to its own record.
			EntityRecord Owner = Me;
			CopyProperties(To);
			Me = Owner;
		}
	}
}
