/*
 * Holds one serializable model part: an opaque tag object, a label, a two-dimensional index grid,
 * mirrored, enabled and weight values, public type fields and a group-index hashtable. Paired
 * get/set methods read and write the private fields directly, with no checks.
 */
using System;
using System.Collections;

namespace Fendavio
{
    [Serializable]
    public sealed class ModelPart
    {
        #region identification  

        private object mesh;
        private string name;
        /// <summary>
        /// Arrays are references, so SetIndexGrid keeps the caller's array and later edits to it
        /// show here.
        /// </summary>
        private int[,] boardCoordinates;

        /// <summary>
        /// Backs GetMirrored and SetMirrored.
        /// </summary>
        private bool Clothing;
        private bool hasAnimation;
        public bool isClothCovered;
        public int partType;
		public EnumItemType ItemType;

        /// <summary>
        /// Backs GetWeight and SetWeight; it is zero until set.
        /// </summary>
        private int attachedTo;
        public Hashtable groupHtIndices = new Hashtable();

		#endregion

        public ModelPart(ItemModel reader)
        {
            // A new part starts enabled, so GetEnabled returns true until SetEnabled(false) is
            // called.
            SetEnabled(true);
        }

        public object GetTag()
        {
            return mesh;
        }
        public void SetTag(object value)
        {
            mesh = value;
        }
        public string GetLabel()
        {
            return name;
        }
        public void SetLabel(string value)
        {
            name = value;
        }
        public int[,] GetIndexGrid()
        {
            return boardCoordinates;
        }
        public void SetIndexGrid(int[,] value)
        {
            boardCoordinates = value;
        }
        public bool GetMirrored()
        {
            return Clothing;
        }
        public void SetMirrored(bool value)
        {
            Clothing = value;
        }
        public bool GetEnabled()
        {
            return hasAnimation;
        }
        public void SetEnabled(bool value)
        {
            hasAnimation = value;
        }
        public int GetWeight()
        {
            return attachedTo;
        }
        public void SetWeight(int value)
        {
            attachedTo = value;
        }

    }
}
