/*
 * Builds and shows one horizontal segment of the level map. Init collects the container's children
 * as level icons, with the last child taken as the repair button, and uses LogHandler ratings to
 * decide which levels are reached. Open activates the segment and resets both scroll views. It
 * draws Vectrosity lines between consecutive reached icons, and to the repair button once every
 * level in the range is reached. Close destroys those lines. Init must run before Open, because
 * Open reads the lists that Init fills.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class LevelsSegmentScript : MonoBehaviour
{
    /// <summary>
    /// Parent of the level icons. Its last child is the repair button and every earlier child is
    /// one level icon, in order.
    /// </summary>
    public Transform LevelContainer;
    public UIScrollView LevelScrollView;
    public UIScrollView LevelIconsScrollView;
    public UIProgressBar LevelProgressBar;
    
    /// <summary>
    /// Segment index passed to each level button and repair button, and used to index
    /// RepairStagesStates.
    /// </summary>
    public int Id;
    /// <summary>
    /// Inclusive range of global level indices in this segment; icon i stands for level FromLevel +
    /// i.
    /// </summary>
    public int FromLevel;
    public int ToLevel;

    public GameObject Fg;
    /// <summary>
    /// Horizontal distance ReturnScrollView pans over _returnTime seconds before panning back.
    /// </summary>
    public float RepairPosition;

    /// <summary>
    /// Seconds per pan leg and pause length; these are static, so they are shared by every segment.
    /// </summary>
    private static float _returnTime = 1;
    private static float _showTime = 2;

    /// <summary>
    /// Icons of every rated level plus the first unrated one, in order.
    /// </summary>
    private List<Transform> _charactersLevels;
    private Transform _repairButton;
    private Transform[] _levelIcons;
	/// <summary>
	/// Line objects created by LoadLevelPaths; Close destroys them and empties the list.
	/// </summary>
	private List<GameObject> _levelPaths;

    /// <summary>
    /// Set once the pan hint has finished, so it does not replay for this instance.
    /// </summary>
    private bool _isShown;

    public void Init()
    {

        // Minus one because the last child is the repair button; with 6 children there are 5 level
        // icons.
        _levelIcons = new Transform[LevelContainer.childCount - 1];
        _levelPaths = new List<GameObject>();

        for (int i = 0; i < _levelIcons.Length; i++)
        {
            _levelIcons[i] = LevelContainer.GetChild(i);
        }

        _charactersLevels = new List<Transform>();

        // Walks the levels in order and stops after the first unrated one. With ratings 3, 2, 0, 0
        // it adds three icons: two completed levels and the next playable one.
        for (int i = FromLevel; i < ToLevel + 1; i++)
        {
            if (LogHandler.instance.LevelRatings[i] > 0)
            {
                _charactersLevels.Add(_levelIcons[i - FromLevel]);
            }
            else
            {
				_charactersLevels.Add(_levelIcons[i - FromLevel]);
				break;
            }
        }

        

        // Every icon is initialised and shown; icons past the reached count are also disabled.
        for (int i = 0; i < _levelIcons.Length; i++)
        {
            if (i < _charactersLevels.Count)
            {
                _levelIcons[i].GetComponent<LevelButtonScript>().Init(Id);
                _levelIcons[i].gameObject.SetActive(true);
            }
            else
            {
                _levelIcons[i].GetComponent<LevelButtonScript>().Init(Id);
                _levelIcons[i].GetComponent<LevelButtonScript>().Disable();
                _levelIcons[i].gameObject.SetActive(true);
            }
        }

        _repairButton = LevelContainer.GetChild(LevelContainer.childCount - 1);
    }

    public void Open()
    {
        gameObject.SetActive(true);

        LevelScrollView.ResetPosition();
        LevelIconsScrollView.ResetPosition();

        // Toggling the object off and on makes Unity run the scroll view's OnDisable and OnEnable
        // again after the position reset.
        LevelScrollView.gameObject.SetActive(false);
        LevelScrollView.gameObject.SetActive(true);

        LevelScrollView.horizontalScrollBar = LevelProgressBar;



        // Works on a copy, so removing the AR-hidden icons leaves _charactersLevels intact for the
        // Fg check below.
        List<Transform> levelIcons = new List<Transform>();
        levelIcons.AddRange(_charactersLevels);

        Debug.Log("LEVELS COUNT:" + levelIcons.Count);

        // In AR mode the first segment disables its first four icons, drops them from the path
        // list and shifts the view 1000 units left. RemoveRange needs at least four entries here.
        if (LogHandler.instance.IsARGameMode && FromLevel == 0)
        {
            _levelIcons[0].GetComponent<LevelButtonScript>().Disable();
            _levelIcons[1].GetComponent<LevelButtonScript>().Disable();
            _levelIcons[2].GetComponent<LevelButtonScript>().Disable();
            _levelIcons[3].GetComponent<LevelButtonScript>().Disable();

            levelIcons.RemoveRange(0, 4);

            LevelScrollView.MoveRelative(new Vector3(-1000, 0, 0));
        }

        // AR mode hides the repair button and draws paths without it; otherwise the repair button
        // is activated and may be linked.
        if (LogHandler.instance.IsARGameMode)
        {
            _repairButton.gameObject.SetActive(false);
            LoadLevelPaths(levelIcons.ToArray(), false);
        }
        else
        {
            LoadLevelPaths(levelIcons.ToArray(), true);
        }

        // The pan hint plays only once per instance, and only while the first level is the only
        // one reached; Fg stays visible until it ends.
        if (!_isShown && _charactersLevels.Count == 1)
        {
            Fg.SetActive(true);
            StartCoroutine(ReturnScrollView());
        }
        else
        {
            Fg.SetActive(false);
        }
    }

    private IEnumerator ReturnScrollView()
    {
        float t = 0;
        // Speed in units per second. With RepairPosition 600 and _returnTime 1, each frame moves
        // 600 * deltaTime, about 600 units left in total, then the same back.
        float s = RepairPosition / _returnTime;

        while (t < _returnTime)
        {
            LevelScrollView.MoveRelative(new Vector3(-s*Time.deltaTime, 0, 0));

            t += Time.deltaTime;
            yield return null;
        }

        // Holds at the far side for _showTime seconds before returning.
        yield return new WaitForSeconds(_showTime);

        t = 0;
        while (t < _returnTime)
        {
            LevelScrollView.MoveRelative(new Vector3(s*Time.deltaTime, 0, 0));

            t += Time.deltaTime;
            yield return null;
        }

        Fg.SetActive(false);
        _isShown = true;
    }

    public void Close()
    {
        DeleteLevelPaths();
    }

    /// <summary>
    /// Reopens the segment, then centres the scroll view on the current level's icon.
    /// </summary>
    public void ReturnToLevelMenu()
    {
        Open();

        // In NGUI's worldCorners, index 0 is bottom-left and index 2 is top-right, so their
        // midpoint is the visible centre.
        Vector3[] warldCornersScrollView = LevelScrollView.panel.worldCorners;
        Vector3 viewCenter = (warldCornersScrollView[2] + warldCornersScrollView[0]) * 0.5f;

        // CurrentLevelId is used directly as a child index of this segment's container.
        Vector3 targetCenter = LevelContainer.GetChild(LogHandler.instance.CurrentLevelId).position;

        Transform cachedTransform = LevelScrollView.panel.cachedTransform;
        Vector3 targetLocal = cachedTransform.InverseTransformPoint(targetCenter);
        Vector3 panelCenter = cachedTransform.InverseTransformPoint(viewCenter);

        // Offset from the visible centre to the target in panel space, zeroed on axes the scroll
        // view cannot move along.
        Vector3 pickCenter = targetLocal - panelCenter;
        if (!LevelScrollView.canMoveHorizontally) pickCenter.x = 0f;
        if (!LevelScrollView.canMoveVertically) pickCenter.y = 0f;
        pickCenter.z = 0f;
        
        // Moving the panel by -pickCenter brings the target to the centre. Adding pickCenter to
        // clipOffset keeps the clipped region fixed on screen.
        cachedTransform.localPosition = cachedTransform.localPosition - pickCenter;

        Vector4 clipOffset = LevelScrollView.panel.clipOffset;
        clipOffset.x += pickCenter.x;
        clipOffset.y += pickCenter.y;
        LevelScrollView.panel.clipOffset = clipOffset;

        // The icons scroll view gets the same shift and clip, so both layers stay aligned.
        LevelIconsScrollView.panel.cachedTransform.localPosition -= pickCenter;
        LevelIconsScrollView.panel.clipOffset = clipOffset;
    }

    /// <summary>
    /// Draws one line per consecutive pair of icons. When withRepair is set, it also activates the
    /// repair button and may link the last icon to it.
    /// </summary>
    private void LoadLevelPaths(Transform[] levelIcons, bool withRepair)
    {
        Color32 color = new Color32(80, 80, 80, 255);

        // n icons give n - 1 lines; zero or one icon draws none.
        for (int i = 0; i < levelIcons.Length - 1; i++)
        {
            List<Vector3> pointsPositions = new List<Vector3>();

            // One tenth of the vector from icon i+1 to icon i. Adding j * direction for j from 0
            // to 10 gives 11 evenly spaced points from icon i+1 to icon i inclusive.
            Vector3 direction = new Vector3((levelIcons[i].position.x - levelIcons[i + 1].position.x) / 10.0f, (levelIcons[i].position.y - levelIcons[i + 1].position.y) / 10.0f, (levelIcons[i].position.z - levelIcons[i + 1].position.z) / 10.0f);

            for (int j = 0; j < 11; j++)
            {
                pointsPositions.Add(levelIcons[i + 1].transform.position + j * direction);
            }

            VectorLine vectorLine = new VectorLine("DistanceLine", pointsPositions.ToArray(), MenuHandler.instance.LevelLineMaterial, 2.0f, LineType.Continuous);
            vectorLine.vectorObject.transform.parent = LevelContainer;
			vectorLine.Draw3D();
            vectorLine.vectorObject.layer = LayerMask.NameToLayer("Asteroid");

            if (i >= levelIcons.Length - 1)
            {
                vectorLine.vectorObject.renderer.material.SetColor("_Color", color);
            }

            _levelPaths.Add(vectorLine.vectorObject);
        }

        if (withRepair)
        {
            // State 1 shows the repaired model without a clickable button; any other value makes
            // the button open the repair popup for this segment.
            if (LogHandler.instance.RepairStagesStates[Id] == 1)
            {
                _repairButton.GetComponent<RepairButtonScript>().ActivateFixed();
            }
            else
            {
                _repairButton.GetComponent<RepairButtonScript>().Activate(Id);
            }

            // Links to the repair button only when every level from FromLevel to ToLevel is
            // reached; a range of 0 to 9 needs 10 icons.
            if (levelIcons.Length == ToLevel - FromLevel + 1)
            {
                List<Vector3> pointsPositions = new List<Vector3>();

                Vector3 direction = new Vector3((levelIcons[levelIcons.Length - 1].position.x - _repairButton.position.x) / 10.0f, (levelIcons[levelIcons.Length - 1].position.y - _repairButton.position.y) / 10.0f, (levelIcons[levelIcons.Length - 1].position.z - _repairButton.position.z) / 10.0f);

                for (int j = 0; j < 11; j++)
                {
                    pointsPositions.Add(_repairButton.transform.position + j * direction);
                }

                VectorLine vectorLine = new VectorLine("DistanceLine", pointsPositions.ToArray(), MenuHandler.instance.LevelLineMaterial, 2.0f, LineType.Continuous);
                vectorLine.vectorObject.transform.parent = LevelContainer;
                vectorLine.Draw3D();
                vectorLine.vectorObject.layer = LayerMask.NameToLayer("Asteroid");
                // This repair link is tinted with the grey colour (80, 80, 80).
                vectorLine.vectorObject.renderer.material.SetColor("_Color", color);

                _levelPaths.Add(vectorLine.vectorObject);
            }
        }
    }

    /// <summary>
    /// Destroys every line object and empties the list, so a later Open starts fresh.
    /// </summary>
    private void DeleteLevelPaths()
    {
        foreach (GameObject gameObject in _levelPaths)
        {
            Destroy(gameObject);
        }

        _levelPaths.Clear();
    }
}
