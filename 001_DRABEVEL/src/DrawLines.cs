/*
 * Keeps a list of 2D line entries, each tying a pen to either two body joints or one joint plus a
 * Direction, along with two extra float values. The Add_2D_Line overloads build and append
 * entries, Clear_2D_Line empties the list, and Paint_2D walks it with a WPF DrawingContext and a
 * bool kagami flag.
 */
using System.Collections.Generic;
using Microsoft.Kinect;
using System.Windows.Media;
using OpenTK.Graphics.OpenGL;
using OpenTK;

namespace DRABEVEL
{
	class DrawLines
	{
		private List<_2D_Line> _2D_Line_List = new List<_2D_Line>();

		/// <summary>
		/// Joint ids run from 0 to 24. The enum is nested, so it is a separate type from
		/// Microsoft.Kinect.JointType even where the names match.
		/// </summary>
		public enum JointType
		{
			SpineBase = 0,
			SpineMid = 1,
			Neck = 2,
			Head = 3,
			ShoulderLeft = 4,
			ElbowLeft = 5,
			WristLeft = 6,
			HandLeft = 7,
			ShoulderRight = 8,
			ElbowRight = 9,
			WristRight = 10,
			HandRight = 11,
			HipLeft = 12,
			KneeLeft = 13,
			AnkleLeft = 14,
			FootLeft = 15,
			HipRight = 16,
			KneeRight = 17,
			AnkleRight = 18,
			FootRight = 19,
			SpineShoulder = 20,
			HandTipLeft = 21,
			ThumbLeft = 22,
			HandTipRight = 23,
			ThumbRight = 24
		}

		/// <summary>
		/// NA is the zero value, so any line whose direction is never assigned reads as NA.
		/// </summary>
		public enum Direction
		{
			NA = 0,
			Horizontal = 1,
			Vertical = 2,
		}

		private class _2D_Line
		{
			public Pen color;
			public Direction direction;
			public JointType joint1;
			public JointType joint2;
			public float extra_M;
			public float extra_P;
		}


		/// <summary>
		/// Joint-to-joint overload: direction is never set here, so it stays at its default, NA.
		/// </summary>
		private void Add_2D_Line(Pen color, JointType joint1, JointType joint2, float extra_M = 0, float extra_P = 0)
		{
			_2D_Line line = new _2D_Line();

			line.color = color;
			line.joint1 = joint1;
			line.joint2 = joint2;
			line.extra_M = extra_M;
			line.extra_P = extra_P;

			_2D_Line_List.Add(line);
		}
		/// <summary>
		/// Single-joint overload: joint2 repeats joint1, so both ends name the same joint and only
		/// direction tells this entry apart from a joint-to-joint one.
		/// </summary>
		private void Add_2D_Line(Pen color, JointType joint1, Direction direction, float extra_M = 0, float extra_P = 0)
		{
			_2D_Line line = new _2D_Line();

			line.color = color;
			line.direction = direction;
			line.joint1 = joint1;
			line.joint2 = joint1;
			line.extra_M = extra_M;
			line.extra_P = extra_P;

			_2D_Line_List.Add(line);
		}

		private void Clear_2D_Line()
		{
			_2D_Line_List.Clear();
		}

		public void Paint_2D(
				DrawingContext dc, 
				bool kagami)
		{
			foreach (_2D_Line line in _2D_Line_List){

			}
		}

		public class _3D_Line
		{
		}
	}
}
