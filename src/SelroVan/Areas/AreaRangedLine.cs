/*
 * A band of parallel lines, three by default, laid side by side across the facing direction and
 * centred on the origin. Build shifts the start to the first line and calls the line build once
 * per line, appending after the first. It then restores the start.
 */
namespace SelroVan.Areas
{
    public class AreaRangedLine : AreaLine
    {
        private const int AREA_WIDTH = 3;

        private int _linesIterator;
        
        public AreaRangedLine()
            : base()
        {

        }

        protected virtual int GetLinesCount()
        {
            return AREA_WIDTH;
        }

        /// <summary>
        /// Index of the line being built, which lets subclasses vary each line during the build
        /// loop.
        /// </summary>
        protected int GetCurrentLine()
        {
            return _linesIterator;
        }

        protected override void Build(bool additional = false)
        {
            int centerI = _startI;
            int centerJ = _startJ;

            int centerIOffset = 0;
            int centerJOffset = 0;

            int areaCenter = GetLinesCount() / 2;

            if (_direction == ServerUnit.Direction.Up)
            {
                // Facing Up or Down, lines spread over neighbouring rows: width 3 from (5, 5)
                // builds lines starting at rows 4, 5 and 6.
                _startI -= areaCenter;

                centerIOffset = 1;
            }
            else if (_direction == ServerUnit.Direction.Right)
            {
                _startJ -= areaCenter;

                centerJOffset = 1;
            }
            else if (_direction == ServerUnit.Direction.Down)
            {
                _startI -= areaCenter;

                centerIOffset = 1;
            }
            else
            {
                _startJ -= areaCenter;

                centerJOffset = 1;
            }

            _linesIterator = 0;

            while (_linesIterator < GetLinesCount())
            {
                // Only the first line replaces old cells, unless the whole build is itself
                // additional.
                base.Build(_linesIterator > 0 || additional);
               
                _startI += centerIOffset;
                _startJ += centerJOffset;
                _linesIterator++;
            }

            // The start is restored to the caller's origin after the loop moved it.
            _startI = centerI;
            _startJ = centerJ;
        }
    }
}
