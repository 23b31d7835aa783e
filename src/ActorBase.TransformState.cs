public partial class ActorBase {
    public sealed partial class TransformState {
        public void Set(OpenTK.Matrix4 matrix, OpenTK.Vector3 translation) {
            Set(matrix);
            Set(translation);
        }

        public void Set(OpenTK.Matrix4 matrix) { this.matrix = matrix; }

        public void Set(OpenTK.Vector3 translation) { this.translation = translation; }

        /// <summary>
        ///     The transformation followed by the translation, as one matrix: a point p maps to
        ///     Transform(p, matrix) + translation.
        /// </summary>
        public OpenTK.Matrix4 GetTransform() {
            return this.matrix * OpenTK.Matrix4.CreateTranslation(this.translation);
        }
    }
}
