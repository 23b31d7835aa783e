/*
 * Groups ActorBase items under one MeshData definition and one Animation layout, both fixed at
 * construction. The item list starts empty and the optional FrameSet handler starts null.
 */
using System;
using System.Collections.Generic;

using OpenTK.Graphics.OpenGL;

using Vec3 = OpenTK.Vector3;
public sealed partial class AppContext
{
    public sealed class ItemGroup
    {
        public readonly     MeshData                      Definition;
        public readonly     Animation                        Layout;
        public              List<ActorBase>              Items = new List<ActorBase>();
        public              FrameSet                      Handler = null;
        private             int                       counter = 0;
        private             bool                      enabled = true;

        /// <summary>
        /// Stores both arguments as given, without null checks.
        /// </summary>
        public              ItemGroup(MeshData definition, Animation layout)
        {
            this.Definition = definition;
            this.Layout = layout;
        }
    }
}
