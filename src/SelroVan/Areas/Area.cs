/*
 * Base for the board shapes a card can cover. Init stores the origin, facing and range bounds,
 * then calls the subclass Build. Callers then test cells with IsInside, or walk them by calling
 * PrepareForIterate before repeated GetNextCell calls.
 */
using SelroVan.GameData;

namespace SelroVan.Areas
{
    public abstract class Area
    {
        protected int _startI;
        
        protected int _startJ;

        protected ServerUnit.Direction _direction;

        protected int _minRange;

        protected int _maxRange;

        protected bool _preparedForIterate;

        public abstract bool IsInside(int i, int j);

        public abstract void PrepareForIterate();

        public abstract bool GetNextCell(out int i, out int j);

        protected abstract void Build(bool additional = false);

        protected Area()
        {

        }

        public void Init(int i, int j, ServerUnit.Direction direction, int minRange, int maxRange, bool additional = false)
        {
            _startI = i;
            _startJ = j;
            _direction = direction;
            _minRange = minRange;
            _maxRange = maxRange;

            Build(additional);
        }
    }
}
