/*
 * Draws a bowstring as a three-point line through the start, middle and end transforms. Positions
 * are refreshed before each render while enabled, and in Update when the editor is not playing, so
 * the line follows in edit mode. UpdateString moves only the middle point, which the line picks up
 * on its next refresh.
 */
using UnityEngine;

[ExecuteInEditMode]
public class StringRenderer : MonoBehaviour
{
    [Header("Render Positions")]
    [SerializeField] private Transform start;
    [SerializeField] private Transform middle;
    [SerializeField] private Transform end;

    private LineRenderer _lineRenderer;

    private void Awake()
    {
        _lineRenderer = GetComponent<LineRenderer>();
    }
    
    private void Update()
    {
        if (Application.isEditor && !Application.isPlaying)
        {
            UpdatePositions();
        }
    }

    private void OnEnable()
    {
        Application.onBeforeRender += UpdatePositions;
    }

    private void OnDisable()
    {
        Application.onBeforeRender -= UpdatePositions;
    }

    private void UpdatePositions()
    {
        // Fetched again here so the line still draws if Awake has not assigned it.
        if (_lineRenderer == null)
        {
            _lineRenderer = GetComponent<LineRenderer>();
        }
        
        _lineRenderer.SetPositions(new [] {start.position, middle.position, end.position});
    }
    
    public void UpdateString(Vector3 pullPosition)
    {
        middle.position = pullPosition;
    }
}
