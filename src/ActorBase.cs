/// <summary>
///     The base class for a CPU animation system.
/// </summary>
public partial class ActorBase {
    /// <summary>
    ///     Raw starting position.
    /// </summary>
    public readonly OpenTK.Vector3 StartOffset;

    /// <summary>
    ///     Raw finishing position.
    /// </summary>
    public readonly OpenTK.Vector3 EndOffset;

    public readonly WorldObject Owner;

    /// <summary>
    ///     Starting position.
    /// </summary>
    public readonly OpenTK.Vector3 StartPosition;

    /// <summary>
    ///     Finishing position.
    /// </summary>
    public readonly OpenTK.Vector3 EndPosition;

    /// <summary>
    ///     Temporary starting position.
    /// </summary>
    public OpenTK.Vector3 StartWorld;

    /// <summary>
    ///     Temporary finishing position.
    /// </summary>
    public OpenTK.Vector3 EndWorld;

    /// <summary>
    ///     Translation matrix.
    /// </summary>
    public OpenTK.Matrix4 Transform;

    /// <summary>
    ///     The starting position transformer.
    /// </summary>
    private TransformState startState;

    /// <summary>
    ///     The finishing position transformer.
    /// </summary>
    private TransformState endState;

    /// <summary>
    ///     True, if the animation is finished.
    /// </summary>
    private bool done;

    /// <summary>
    ///     Virtual count.
    /// </summary>
    private int stepCount;

    /// <summary>
    ///     Real count.
    /// </summary>
    public int Progress;

    public EffectParticle[] Segments;

    public bool IsActive;

    /// <summary>
    ///     The last frame dispatch.
    /// </summary>
    private ActionPlan plan;

    /// <summary>
    /// The owner's StepCount is the step count until Prepare replaces it.
    /// </summary>
    public ActorBase(WorldObject owner, OpenTK.Vector3 startPosition,
        OpenTK.Vector3 endPosition,
        OpenTK.Vector3 startOffset,
        OpenTK.Vector3 endOffset) {
        Owner = owner;
        StartPosition = startPosition;
        EndPosition = endPosition;
        StartOffset = startOffset;
        EndOffset = endOffset;
        SetStepCount(owner.StepCount);
        this.Transform = OpenTK.Matrix4.Identity;
    }

    /// <summary>
    ///     Gets the starting position transformer.
    /// </summary>
    public TransformState GetStartState() { return this.startState; }

    private void SetStartState(TransformState value) { this.startState = value; }

    /// <summary>
    ///     Gets the finishing position transformer.
    /// </summary>
    public TransformState GetEndState() { return this.endState; }

    private void SetEndState(TransformState value) { this.endState = value; }

    /// <summary>
    ///     Gets true, if the animation is finished.
    /// </summary>
    public bool IsDone() { return this.done; }

    protected void SetDone(bool value) { this.done = value; }

    /// <summary>
    ///     Gets the virtual count.
    /// </summary>
    public int GetStepCount() { return this.stepCount; }

    private void SetStepCount(int value) { this.stepCount = value; }

    /// <summary>
    ///     Gets the last frame dispatch.
    /// </summary>
    public ActionPlan GetPlan() { return plan; }

    private void SetPlan(ActionPlan value) { this.plan = value; }

    /// <summary>
    ///     Initializes the animation system.
    /// </summary>
    public virtual void Initialize() {}

    public void Reset() { }

    public virtual void Prepare(OpenTK.Vector3 target,
        float targetHeight, System.Collections.Generic.List<WorldObject> targets,
        bool release) {
        if (release) {
            // Steps are the distance to cover divided by the owner's Radius, so each step moves
            // about one Radius; a result of 0 is raised to 1.
            var range = (target - this.StartPosition).LengthFast;
            var moveDivision = new OpenTK.Vector3(0, targetHeight, range) - StartWorld;
            this.SetStepCount((int) (moveDivision.LengthFast / Owner.Radius));

            if (GetStepCount() == 0) {
                this.SetStepCount(1);
            }

            // Normalized after the count is taken, so Velocity is a vector of length Radius along
            // the move.
            moveDivision.NormalizeFast();

            this.SetPlan(new ActionPlan(moveDivision * Owner.Radius,
                GetStepCount(),
                target + new OpenTK.Vector3(0, targetHeight, 0),
                targets));
        } else {
            // Without release the plan stays in place and runs one step.
            this.SetPlan(new ActionPlan(OpenTK.Vector3.Zero, 1,
                target + new OpenTK.Vector3(0, targetHeight, 0), targets));
        }
    }

    /// <summary>
    ///     Sets the starting position transformer.
    /// </summary>
    /// <param name="matrix"></param>
    /// <param name="translation"></param>
    public void SetStartTransform(OpenTK.Matrix4 matrix, OpenTK.Vector3 translation) {
        SetStartState(new TransformState(matrix, translation));
        // StartWorld and EndWorld are refreshed by every Set and Apply call, and Apply calls need
        // the matching Set call to have created the state first.
        StartWorld = OpenTK.Vector3.Transform(Owner.Position + StartOffset, matrix) + translation;
    }

    /// <summary>
    ///     Sets the finishing position transformer.
    /// </summary>
    /// <param name="matrix"></param>
    /// <param name="translation"></param>
    public void SetEndTransform(OpenTK.Matrix4 matrix, OpenTK.Vector3 translation) {
        SetEndState(new TransformState(matrix, translation));
        EndWorld = OpenTK.Vector3.Transform(Owner.Direction + EndOffset, matrix) + translation;
    }

    /// <summary>
    ///     Sets the starting position transformer.
    /// </summary>
    /// <param name="matrix"></param>
    public void ApplyStartTransform
        (OpenTK.Matrix4 matrix, OpenTK.Vector3 translation) {
        GetStartState().Set(matrix, translation);
        StartWorld = OpenTK.Vector3.Transform(Owner.Position + StartOffset, matrix) + translation;
    }

    /// <summary>
    ///     Sets the finishing position transformer.
    /// </summary>
    /// <param name="matrix"></param>
    public void ApplyEndTransform
        (OpenTK.Matrix4 matrix, OpenTK.Vector3 translation) {
        GetEndState().Set(matrix, translation);
        EndWorld = OpenTK.Vector3.Transform(Owner.Direction + EndOffset, matrix) + translation;
    }

    public virtual void OnTick() { }


    /// <summary>
    ///     The representation of a coordinate transformer.
    /// </summary>
    public sealed partial class TransformState {
        /// <summary>
        ///     The transformation.
        /// </summary>
        private OpenTK.Matrix4 matrix;

        /// <summary>
        ///     The translation.
        /// </summary>
        private OpenTK.Vector3 translation;

        /// <summary>
        /// The matrix and translation are stored through separate Set overloads.
        /// </summary>
        public TransformState
            (OpenTK.Matrix4 matrix, OpenTK.Vector3 translation) {
            Set(matrix);
            Set(translation);
        }
    }

    /// <summary>
    ///     The frame dispatch class.
    /// </summary>
    public sealed class ActionPlan {
        /// <summary>
        ///     The neccessery speed modificator.
        /// </summary>
        public readonly OpenTK.Vector3 Velocity;

        /// <summary>
        ///     The number of times to dispatch.
        /// </summary>
        public readonly int Steps;

        /// <summary>
        ///     The positional offset.
        /// </summary>
        public readonly OpenTK.Vector3 Target;

        public readonly System.Collections.Generic.List<WorldObject> Targets;

        public ActionPlan(OpenTK.Vector3 velocity, int steps,
            OpenTK.Vector3 target,
            System.Collections.Generic.List<WorldObject> targets) {
            Velocity = velocity;
            Steps = steps;
            Target = target;
            Targets = targets;
        }
    }
}
