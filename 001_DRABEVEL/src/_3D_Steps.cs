/*
 * Stores steps in the order they are added, each with its side, time, position, stride,
 * separation, speed, frame number and optional spine-base angles. Later stages attach up to three
 * SubInfo snapshots to a step by its index. Draw renders the stored steps as spheres colored by
 * side.
 */
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace DRABEVEL
{
    /// <summary>
    /// Guarda as informações de todos os passos, os desenha na tela e faz mais algumas operações
    /// </summary>
    public class _3D_Steps
    {
        public enum Side
        {
            LEFT,
            RIGHT
        }

        /// <summary>
        /// Used by Draw for each side's spheres; because they are public fields, callers can change
        /// them before drawing.
        /// </summary>
        public Color LeftColor = Color.Red;
        public Color RightColor = Color.Blue;

        /// <summary>
        /// Holds a snapshot for one moment within a step. Add never creates one; they are attached
        /// afterwards through the Add_step_ methods.
        /// </summary>
        public class SubInfo
        {
            public DateTime time;
            public Vector3 position;
            public Vector3 positionCoccyx;
            public long numFrame;
            public double? spineBase_Front_Angle;
            public double? spineBase_Side_Angle;
        }

        public class Step
        {
            public Side side;
            public DateTime time;
            public Vector3 position;
            public double separation;
            public double strideLength;
            public double speed;
            public long numFrame;
            public double? spineBase_Front_Angle;
            public double? spineBase_Side_Angle;
            public Vector3 positionCoccyx;

            public SubInfo step_InitialContact;
            public SubInfo step_OppositeToeOff;
            public SubInfo step_HeelRise; 
        }

        /// <summary>
        /// A step's position in this list is the index that Get and the Add_step_ methods use, and
        /// Reset empties it.
        /// </summary>
        List<Step> listStep = new List<Step>();

        public int Count { get { return listStep.Count; }}

        /// <summary>
        /// An index outside 0..Count-1 throws ArgumentOutOfRangeException from the list indexer.
        /// </summary>
        public Step Get(int index)
        {
            return listStep[index];
        }

        /// <summary>
        /// Leaves positionCoccyx at the zero vector and all three SubInfo references null.
        /// </summary>
        public void Add(Side side, DateTime time, Vector3 position, double strideLength, double separation, double speed, long numframe, double? spineBase_Front_Angle = null, double? spineBase_Side_Angle = null)
        {
            Step step = new Step();
            step.side = side;
            step.time = time;
            step.position = position;
            step.strideLength = strideLength;
            step.separation = separation;
            step.speed = speed;
            step.numFrame = numframe;
            step.spineBase_Front_Angle = spineBase_Front_Angle;
            step.spineBase_Side_Angle = spineBase_Side_Angle;

            listStep.Add(step);
        }

        public void Add(Side side, DateTime time, Vector3 position, double strideLength, double separation, double speed, long numframe, Vector3 positionCoccyx, double? spineBase_Front_Angle = null, double? spineBase_Side_Angle = null)
        {
            this.Add(side, time,  position, strideLength,  separation,  speed,  numframe,  spineBase_Front_Angle, spineBase_Side_Angle);

            // Last() is the step the call above just appended, so the coccyx position is stored on
            // that step.
            listStep.Last().positionCoccyx = positionCoccyx;
        }

        /// <summary>
        /// Overwrites any SubInfo already attached. The reference itself is stored, so later
        /// changes to the passed object show through the step; the other two Add_step_ methods work
        /// the same way.
        /// </summary>
        public void Add_step_InitialContact(int index, SubInfo subInfo)
        {            
            listStep[index].step_InitialContact = subInfo;
        }

        public void Add_step_OppositeToeOff(int index, SubInfo subInfo)
        {
            listStep[index].step_OppositeToeOff = subInfo;
        }

        public void Add_step_HeelRise(int index, SubInfo subInfo)
        {
            listStep[index].step_HeelRise =  subInfo;
        }


        public void Reset()
        {
            listStep.Clear();
        }

        /// <summary>
        /// Passes each step's position and its side's color to _3D_geometric.Sphere with fixed size
        /// arguments. A step is drawn only when its side's flag is true, so Draw(false, false)
        /// draws nothing.
        /// </summary>
        public void Draw(bool left, bool right)
        {

            foreach (Step step in listStep)
            {
                if (left && step.side == Side.LEFT)
                {
                    _3D_geometric.Sphere(LeftColor, step.position.X, step.position.Y, step.position.Z, 0.5F, 10, 255);                    
                }
                else if (right && step.side == Side.RIGHT)
                {
                    _3D_geometric.Sphere(RightColor, step.position.X, step.position.Y, step.position.Z, 0.5F, 10, 255);
                }    
                
            }
        }
    }
}
