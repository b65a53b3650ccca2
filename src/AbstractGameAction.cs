/// <summary>
/// Base for frame-driven actions: Update runs OnUpdate until it returns false, after which the
/// action stays ended and Update returns false without calling OnUpdate again.
/// </summary>
public abstract class AbstractGameAction
{
    protected abstract bool OnUpdate();

    public bool isPassable { get; private set; }
    public bool alwaysLast { get; set; }
    public bool isParallel { get; set; }

    private bool _isEnd;

    public bool Update()
    {
        if (_isEnd) return false;

        _isEnd = !OnUpdate();

        return !_isEnd;
    }

    public void SetPassable(bool passable)
    {
        isPassable = passable;
    }
}
