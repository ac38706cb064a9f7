/*
 * Pushes the dice on its piece toward a fixed direction read from the level template. Initialize
 * and PlayEntryAnimation pick the idle or entry clip for that direction, and NONE plays none.
 * TryBegin checks that the shift can happen and that the dice was not itself placed by an effect,
 * then the base checks for a dice; Begin plays a sound and runs the shift as a coroutine on the
 * grid piece, which ends the effect when done.
 */
using System.Collections;

public class ShifterEffect : Effect
{
    private const string ANIM_SHIFDOWNIDLE = "ShifDownIdle";
    private const string ANIM_SHIFTLEFTIDLE = "ShiftLeftIdle";
    private const string ANIM_SHIFTRIGHTIDLE = "ShiftRightIdle";
    private const string ANIM_SHIFUPIDLE = "ShifUpIdle";
    private const string AUDIO_SHIFT = "SpecialShifter";

    private const string ANIM_SHIFDOWNENTRY = "ShifDownEntry";
    private const string ANIM_SHIFUPENTRY = "ShifUpEntry";
    private const string ANIM_SHIFTRIGHTENTRY = "ShiftRightEntry";
    private const string ANIM_SHIFTLEFTENTRY = "ShiftLeftEntry";

    protected GridPiece.Direction m_direction;

    /// <summary>
    /// Direction is fixed at construction; Initialize later only picks its idle clip.
    /// </summary>
    public ShifterEffect(TensServerObjects.LevelBlockTemplate template)
    {
        m_direction = template.GetDirection();
    }

    public override void Initialize(GridPiece gridPiece, TensServerObjects.LevelBlockTemplate blockTemplate)
    {
        base.Initialize(gridPiece, blockTemplate);
        switch (m_direction)
        {
            case GridPiece.Direction.DOWN:
            {
                m_animator.PlayAnimation(ANIM_SHIFDOWNIDLE);
                break;
            }

            case GridPiece.Direction.UP:
            {
                m_animator.PlayAnimation(ANIM_SHIFUPIDLE);
                break;
            }

            case GridPiece.Direction.LEFT:
            {
                m_animator.PlayAnimation(ANIM_SHIFTLEFTIDLE);
                break;
            }

            case GridPiece.Direction.RIGHT:
            {
                m_animator.PlayAnimation(ANIM_SHIFTRIGHTIDLE);
                break;
            }
        }
    }

    public override GridPiece.Direction GetDirection()
    {
        return m_direction;
    }

    protected override void Begin()
    {
        base.Begin();
        Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AUDIO_SHIFT);
        // Effect is a plain class, not a MonoBehaviour, so it borrows the grid piece to run the
        // coroutine.
        m_gridPiece.StartCoroutine(ShiftDice());
    }

    public IEnumerator ShiftDice()
    {
        // Checked again as the coroutine starts; if the shift is no longer allowed the effect
        // still ends, so OnEffectEnded is sent either way.
        if (m_gridPiece.CanShiftDice(m_direction) && !m_gridPiece.WasDiceSetByEffect())
        {
            yield return m_gridPiece.ShiftDiceCoroutine(m_direction);
        }

        // Runs after the yielded shift routine, so the piece hears the effect ended only once the
        // dice has moved.
        base.EndEffect();
    }

    public override void PlayEntryAnimation(System.Action callback = null)
    {
        switch (m_direction)
        {
            case GridPiece.Direction.DOWN:
            {
                m_animator.PlayAnimation(ANIM_SHIFDOWNENTRY, callback);
                break;
            }

            case GridPiece.Direction.UP:
            {
                m_animator.PlayAnimation(ANIM_SHIFUPENTRY, callback);
                break;
            }

            case GridPiece.Direction.LEFT:
            {
                m_animator.PlayAnimation(ANIM_SHIFTLEFTENTRY, callback);
                break;
            }

            case GridPiece.Direction.RIGHT:
            {
                m_animator.PlayAnimation(ANIM_SHIFTRIGHTENTRY, callback);
                break;
            }
        }
    }

    public override void TryBegin()
    {
        // Skips dice set here by an effect, so only a player placement starts a shift.
        if (!m_gridPiece.CanShiftDice(m_direction) || m_gridPiece.WasDiceSetByEffect())
        {
            return;
        }

        base.TryBegin();
    }
}
