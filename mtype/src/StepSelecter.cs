/*
 * Tracks a selected row among ChoiceNumber items shown through a scrolling window of DisplayNumber
 * rows starting at TopIndex. The window scrolls early, so one row beyond the selection stays
 * visible in the direction of travel until the list ends.
 */
using System;

namespace mtype
{
    public class StepSelecter
    {
        public int SelectedIndex
        {
            get;
            private set;
        }
        public int TopIndex
        {
            get;
            private set;
        }
        public int DisplayPosition
        {
            get
            {
                return SelectedIndex - TopIndex;
            }
        }

        public int ChoiceNumber
        {
            get;
            private set;
        }
        public int DisplayNumber
        {
            get;
            private set;
        }

        public StepSelecter(int choiceNumber, int displayNumber)
        {
            // displayNumber must be at least 3, room for the selected row plus one margin row on
            // each side.
            if (choiceNumber <= 0 || displayNumber <= 2)
                throw new ArgumentOutOfRangeException("Number of choice/display");
            ChoiceNumber = choiceNumber;
            DisplayNumber = displayNumber;
            Reset();
        }
        public int GoNext()
        {
            if (SelectedIndex >= ChoiceNumber - 1)
                return SelectedIndex;

            if (DisplayPosition == DisplayNumber - 2 && SelectedIndex < ChoiceNumber - 2)
            {
                // With 5 rows and 10 items, selection 3 at top 0 sits on row 3, so top becomes
                // 3+1-3 = 1 and the selection stays on row 3.
                TopIndex = SelectedIndex + 1 - (DisplayNumber - 2);
            }
            SelectedIndex++;
            return SelectedIndex;
        }
        public int GoBack()
        {
            if (SelectedIndex < 1)
                return SelectedIndex;

            if (DisplayPosition == 1 && SelectedIndex > 1)
            {
                TopIndex = SelectedIndex - 2;
            }
            SelectedIndex--;
            return SelectedIndex;
        }
        public void Reset()
        {
            SelectedIndex = 0;
            TopIndex = 0;
        }
    }
}
