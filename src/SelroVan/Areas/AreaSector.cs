/*
 * A fan of lines that widens with distance from the origin. The line count grows with _maxRange,
 * and each line starts further out the farther it lies from the centre line.
 */
using System;
using System.Linq;

namespace SelroVan.Areas
{
    public class AreaSector : AreaRangedLine
    {
        public AreaSector()
            : base()
        {

        }

        protected virtual int GetStep()
        {
            return 1;
        }

        protected override int GetLinesCount()
        {
            int step = GetStep();

            if (step <= 0)
                return _maxRange;

            // Example with step 1 and _maxRange 3: ceil(3 / 1) * 2 - 1 = 5 lines. A step of 0 or
            // less falls back to _maxRange lines.
            return (int)Math.Ceiling(_maxRange / (float)step) * 2 - 1;
        }

        protected override int GetMinRange()
        {
            int minRange = base.GetMinRange();
            
            int currentLine = GetCurrentLine();
            int areaCenter = GetLinesCount() / 2;

            int linePower = Math.Abs(currentLine - areaCenter) * GetStep() + 1;

            return Math.Max(linePower, minRange);
        }
    }
}
