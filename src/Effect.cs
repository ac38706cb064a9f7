/// <summary>
/// Base for block effects on a grid piece; Initialize must run first, as it stores the piece, its
/// animator and the level template that the other members use. TryBegin takes the piece's current
/// dice and calls Begin only when a dice is there and no warp-in is pending; Begin sets the active
/// flag, and EndEffect tells the piece the effect ended and clears it. Other members default to
/// no-ops, 0 or Direction.NONE, and the name comes from the template.
/// </summary>
public abstract class Effect
{
    protected GridPiece m_gridPiece;

    protected UI.UIAnimator m_animator;

    protected Dice m_targetDice;

    protected TensServerObjects.LevelBlockTemplate m_template;

    protected bool m_isActive;

    public virtual void Initialize(GridPiece gridPiece, TensServerObjects.LevelBlockTemplate blockTemplate)
    {
        m_template = blockTemplate;
        m_gridPiece = gridPiece;
        m_animator = gridPiece.GetAnimator();
    }

    public virtual void Cleanup()
    {
    }

    public virtual int GetValue()
    {
        return 0;
    }

    protected virtual void Begin()
    {
        m_isActive = true;
    }

    public virtual void TryBegin()
    {
        m_targetDice = m_gridPiece.GetDice();

        if (m_targetDice != null && !m_gridPiece.WarpInPending())
        {
            Begin();
        }
    }

    protected virtual void EndEffect()
    {
        m_gridPiece.OnEffectEnded();
        m_isActive = false;
    }

    public virtual void PlayEntryAnimation(System.Action callback = null)
    {
    }

    public virtual void Apply()
    {
    }
    
    public virtual bool IsActive()
    {
        return m_isActive;
    }
    
    public virtual GridPiece.Direction GetDirection()
    {
        return GridPiece.Direction.NONE;
    }

    public virtual string GetEffectName()
    {
        return m_template.effect;
    }
}
