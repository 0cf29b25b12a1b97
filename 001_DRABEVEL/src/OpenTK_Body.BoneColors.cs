/*
 * Stores a color for one joint's bone in one of three per-screen dictionaries.
 */
using Microsoft.Kinect;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System.Drawing;
using System.Windows;

namespace DRABEVEL
{
	partial class OpenTK_Body
	{
		public static void dic_DrawBoneWithSpecialColor_Add(byte typeScreen, JointType jointType, Color color) {
			// Other typeScreen values are ignored, and Dictionary.Add throws if that joint already
			// has a color there.
			switch (typeScreen) {
				case 0:
					dic_DrawBoneWithSpecialColor_Live.Add(jointType, color);
					break;
				case 1:
					dic_DrawBoneWithSpecialColor_Play1.Add(jointType, color);
					break;
				case 2:
					dic_DrawBoneWithSpecialColor_Play2.Add(jointType, color);
					break;

			}

		}

	}
}
