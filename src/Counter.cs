/*
 * Shows the running total of one row or column of grid pieces, tints its bubble by that total, and
 * starts the ten-made destruction when the total is exactly 10. It also acts as the trigger for a
 * bomb that clears its line. Configure must run before any grid event, because the handlers walk
 * the line from m_firstPiece. The static s_animating, s_bombActive and s_frameAnimationStarted are
 * shared by every counter. So a single bomb or destruction sequence blocks or cancels input on all
 * counters, and FinishedAnimations rebroadcasts GridHasChanged so every counter recomputes once
 * the dice are gone.
 */
using Core.Audio;
using Core.Utils;
using System.Collections;
using TensServerObjects;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class Counter : BaseBehaviour {
    public enum Axis { ROW, COLUMN }

    private const string ANIM_INCREMENTUP = "IncrementUp";
    private const string ANIM_INCREMENTDOWN = "IncrementDown";
    private const string ANIM_TENMADE = "TenMade";
    private const string ANIM_BUBBLEIN = "BubbleIn";
    private const string ANIM_BOMBIN = "BombIn";
    private const string ANIM_BOMBACTIVATE = "BombActivate";

    [SerializeField]
    private Text m_total;
    [SerializeField]
    private Text m_upTotal;
    [SerializeField]
    private Text m_downTotal;
    [SerializeField]
    private Image m_bubble;
    [SerializeField]
    private Image m_triangle;
    [SerializeField]
    private float m_delayForExplosion = 0.2f;

    [SerializeField]
    private BubbleColours m_colours;

    private Axis m_direction;
    private static bool s_bombActive = false;

    private GridPiece m_firstPiece;

    private UIAnimator m_animator;

    private int m_previousTotal;

    /// <summary>
    /// Frame in which a ten was last detected, so the other counters reacting to that same grid
    /// change can still detect their own tens.
    /// </summary>
    private static int s_frameAnimationStarted;
    /// <summary>
    /// Count of running destruction or bomb sequences across all counters; each increment is
    /// balanced by FinishedAnimations.
    /// </summary>
    private static int s_animating;

    public static bool IsAnimating() {
        return s_animating != 0;
    }

    public void Configure( Axis direction, GridPiece firstPiece ) {
        m_colours = ThemeManager.Instance.GetBubbleColours();

        m_direction = direction;
        m_firstPiece = firstPiece;
    }

    protected override void Awake() {
        base.Awake();

        // Every counter's Awake clears the shared count, so a newly built board starts unblocked.
        s_animating = 0;

        m_animator = GetComponent<UIAnimator>();

        GameplayEvents.GridHasChanged += HandleGridHasChanged;
        GameplayEvents.Restart += Restart;

        GameplayEvents.ActivateBomb += HandleActivateBomb;
    }

    protected override void OnDestroy() {
        base.OnDestroy();

        GameplayEvents.GridHasChanged -= HandleGridHasChanged;
        GameplayEvents.Restart -= Restart;

        GameplayEvents.ActivateBomb -= HandleActivateBomb;
    }

    protected override void Start() {
        base.Start();

        FinishedScroll();

        s_bombActive = false;
    }

    private void Restart() {
        m_total.text = "0";
        s_bombActive = false;
    }

    public void OnClicked() {
        // Because the flag is static, the first counter clicked uses up the bomb for every
        // counter, and clicks are ignored while any sequence runs.
        if ( s_bombActive && s_animating == 0 ) {
            s_bombActive = false;

            s_animating++;

            GameplayEvents.SendTurnStartEvent();

            // The fuse loop plays on audio channel 2 so that the explosion callback can stop it on
            // that same channel.
            AudioManager.Instance.PlayOneShot( AudioClips.ContinueBombFuseLoopV01, 2 );

            m_animator.PlayAnimation( ANIM_BOMBACTIVATE, delegate () {
                AudioManager.Instance.Stop( 2 );
                AudioManager.Instance.PlayOneShot( AudioClips.ContinueBombBomb, 2 );

                switch ( m_direction ) {
                    case Axis.ROW:
                        m_firstPiece.PlayAnimations( GridPiece.Direction.LEFT, FinishedAnimations, true );
                        break;
                    case Axis.COLUMN:
                        m_firstPiece.PlayAnimations( GridPiece.Direction.DOWN, FinishedAnimations, true );
                        break;
                }
            } );
        }
    }

    public static bool IsBombAnimating() {
        return s_bombActive;
    }

    private void HandleActivateBomb() {
        s_bombActive = true;
        m_animator.PlayAnimation( ANIM_BOMBIN );

        SetColour( m_colours.colours[4] );
    }

    private void HandleGridHasChanged() {
        // Once a sequence is running, grid changes are ignored unless they come in the same frame
        // the ten was found, so a row and a column completed by one move are both handled.
        if ( IsAnimating() && Time.frameCount != s_frameAnimationStarted ) {
            return;
        }

        int total = 0;
        // Any grid change cancels a pending bomb.
        s_bombActive = false;

        switch ( m_direction ) {
            case Axis.ROW:
                total = m_firstPiece.GetTotal( GridPiece.Direction.LEFT );

                break;
            case Axis.COLUMN:
                total = m_firstPiece.GetTotal( GridPiece.Direction.DOWN );

                break;
        }

        if ( total == 10 && !FTUE.FreezeGameplay() ) {
            AudioManager.Instance.PlayOneShot( AudioClips.TenMadePhase1 );

            // StartCoroutine runs the coroutine up to its first yield at once, so s_animating is
            // raised before the next counter gets this event.
            StartCoroutine( MarkDiceForDestruction() );
            s_frameAnimationStarted = Time.frameCount;
            GameplayEvents.SendTenMadeEvent();
        }

        if ( total > m_previousTotal ) {
            m_upTotal.text = total.ToString();
            m_animator.PlayAnimation( ANIM_INCREMENTUP );
        }
        else if ( total < m_previousTotal ) {
            m_downTotal.text = total.ToString();
            m_animator.PlayAnimation( ANIM_INCREMENTDOWN );
        }
        else if ( m_animator.GetCurrentAnim() == ANIM_BOMBIN ) {
            m_animator.PlayAnimation( ANIM_BUBBLEIN );
        }

        m_previousTotal = total;
        FinishedScroll();
    }

    private void FinishedScroll() {
        m_total.text = m_previousTotal.ToString();

        if ( m_colours == null ) {
            return;
        }

        // Bands: 0 to 5 use colours[0], 6 to 10 use colours[1], 11 to 13 use colours[2], 14 and up
        // use colours[3]; a total of 12 gets colours[2]. Index 4 is kept for the bomb.
        if ( m_previousTotal <= 5 ) {
            SetColour( m_colours.colours[0] );
        }
        else if ( m_previousTotal < 11 ) {
            SetColour( m_colours.colours[1] );
        }
        else if ( m_previousTotal < 14 ) {
            SetColour( m_colours.colours[2] );
        }
        else {
            SetColour( m_colours.colours[3] );
        }
    }

    private void SetColour( Color color ) {
        m_bubble.color = color;
        m_triangle.color = color;
    }

    private IEnumerator MarkDiceForDestruction() {
        s_animating++;

        // Waits one frame before touching the pieces, so the ten-made event and any other counters
        // are handled first.
        yield return null;

        GridPiece piece = null;

        // order swapped due to animation for rows being set clockwise
        switch ( m_direction ) {
            case Axis.ROW:
                piece = m_firstPiece.GetLastPiece( GridPiece.Direction.LEFT );
                // The first pass starts at the far end with no callback. The second pass, after
                // m_delayForExplosion seconds, carries FinishedAnimations, which ends the
                // sequence.
                piece.PlayAnimations( GridPiece.Direction.RIGHT, null, false );

                AudioManager.Instance.PlayOneShot( AudioClips.TenMadePhase2 );
                yield return new WaitForSeconds( m_delayForExplosion );

                piece.PlayAnimations( GridPiece.Direction.RIGHT, FinishedAnimations );
                break;

            case Axis.COLUMN:
                piece = m_firstPiece.GetLastPiece( GridPiece.Direction.DOWN );
                piece.PlayAnimations( GridPiece.Direction.UP, null, false );

                AudioManager.Instance.PlayOneShot( AudioClips.TenMadePhase2 );
                yield return new WaitForSeconds( m_delayForExplosion );

                piece.PlayAnimations( GridPiece.Direction.UP, FinishedAnimations );
                break;
        }
    }

    /// <summary>
    /// Lowers the shared count first so the rebroadcast change is not ignored by the guard in
    /// HandleGridHasChanged.
    /// </summary>
    private void FinishedAnimations() {
        s_animating--;
        GameplayEvents.SendGridHasChangedEvent();
    }
}
