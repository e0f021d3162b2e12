/*
 * Builds a gear outline as a polygon of four vertices per tooth around the origin: a point on the
 * base circle, two tip points pushed out by toothHeight, then another base point. A zero tooth
 * count gives an infinite step angle, so the loop never runs and the polygon is empty.
 */
using System;
using Microsoft.Xna.Framework;
using Ralrarex.Data;

namespace Ralrarex.MapEditor
{
	class GearFactory
	{	
		static float Sin( float angle )
		{
			return (float)System.Math.Sin( angle );
		}
		
		static float Cos( float angle )
		{
			return (float)System.Math.Cos( angle );
		}
		
		public static EditorPolygon CreateGear( float radius, int numberOfTeeth, float tipPercentage, float toothHeight )
		{
			EditorPolygon Output = new EditorPolygon();
			
			// Worked example: 8 teeth and tipPercentage 0.5 give a 45° step, an 11.25° tip and
			// 11.25° flanks. The points land at 0°, 11.25°, 22.5° and 33.75°, leaving an 11.25°
			// gap before the next tooth.
			float teethAngle = MathHelper.TwoPi / numberOfTeeth;
			float toothAngle = teethAngle / 2.0f * tipPercentage;
			float fillAngle = ( teethAngle - toothAngle * 2.0f ) / 2.0f;
			
			for( int i = 0; i < numberOfTeeth; i++ )
			{
				// Negating y mirrors each point across the x axis, which reverses the winding
				// direction.
				Output.Add( new Vector2( radius * Cos( teethAngle * i ), -radius * Sin( teethAngle * i ) ) );
				Output.Add( new Vector2( ( radius + toothHeight ) * Cos( teethAngle * i + fillAngle ), -( radius + toothHeight ) * Sin( teethAngle * i + fillAngle ) ) );
				Output.Add( new Vector2( ( radius + toothHeight ) * Cos( teethAngle * i + fillAngle + toothAngle ), -( radius + toothHeight ) * Sin( teethAngle * i + fillAngle + toothAngle ) ) );
				Output.Add( new Vector2( radius * Cos( teethAngle * i + fillAngle * 2.0f + toothAngle ), -radius * Sin( teethAngle * i + fillAngle * 2.0f + toothAngle ) ) );
			}
			
			return Output;
		}
	}
}
