// Stand-in for TextMeshPro (TMPro): a text component holds its text; drawing it is the renderer's.
using UnityEngine;

namespace TMPro;

public class TMP_Text : Behaviour
{
    public string text;
}
