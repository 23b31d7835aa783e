public sealed partial class TextEditor
{
    sealed partial class StyleRunList
    {
        /// <summary>
        /// Adds a run, keeping the list sorted by Start; a run with the same Start as earlier ones
        /// goes after them, so it is the one that takes effect.
        /// </summary>
        public void AddRun(StyleRun run)
        {
            int index = Count;
            while (index > 0 && this[index - 1].Start > run.Start) index--;
            Insert(index, run);
        }

        /// <summary>
        /// Shifts the runs for count characters inserted at position at: a run starting at or after
        /// at moves right, so inserted text takes the style in effect before it.
        /// </summary>
        public void ShiftForInsert(int position, int count)
        {
            foreach (StyleRun run in this)
                if (run.Start >= position) run.Start += count;
        }

        /// <summary>
        /// Shifts the runs for count characters removed from position start: a run after the
        /// removed text moves left, and a run that started inside it now starts at start.
        /// </summary>
        public void ShiftForRemove(int start, int count)
        {
            foreach (StyleRun run in this)
            {
                if (run.Start >= start + count) run.Start -= count;
                else if (run.Start > start) run.Start = start;
            }
        }
    }
}
