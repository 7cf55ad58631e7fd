/*
 * Lays out a math term group as clickable 3D text. Create builds a root object holding an info
 * label and one displayer per child term in a centred row, plus a smaller "Parent" displayer above
 * it when the group has a parent. Clicking a displayer whose term is a group rebuilds the view one
 * level down, or one level up for the "Parent" entry, then destroys the previous layout. Compute
 * gives each displayer a BoxCollider, which lets it receive clicks and supplies the widths used
 * for the row layout.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

using TALRETRA.Math.Equation;


public class GOTermeDisplayer : MonoBehaviour
{
    public MthTermeBase m_Terme;

    [SerializeField] private TextMesh m_Text;
    
    public List<GOTermeDisplayer> m_Bro = new List<GOTermeDisplayer>();
    public GOTermeDisplayer m_Root;
    public bool m_GoDown = true;

    public void Compute()
    {
        m_Text.text = m_Terme.Print();
        // Create measures this collider's bounds for spacing, and mouse events need a collider to
        // fire.
        gameObject.AddComponent<BoxCollider>();
    }

    private void OnMouseUpAsButton()
    {
        if (m_Terme is MthTermeGpBase)
        {
            bool IS_THIS_HERE_FOR_DEBUG = true;
            if (IS_THIS_HERE_FOR_DEBUG)
            {
                if (m_GoDown)
                {
                    // A child displayer opens its own group; the "Parent" displayer (m_GoDown
                    // false) opens its term's parent instead.
                    Create(m_Terme);
                }
                else if (m_Terme.Parent != null)
                {
                    Create(m_Terme.Parent);
                }
                else
                {
                    Create(m_Terme);
                }
                // Displayers made by Create sit under the group root, so destroying that parent
                // removes the whole previous layout.
                if (transform.parent != null)
                {
                    Destroy(transform.parent.gameObject);
                }
                else
                {
                    Destroy(gameObject);
                }
            }
        }
    }
    
    public static void Create(MthTermeBase _t)
    {
        if (_t is MthTermeGpBase)
        {
            GameObject goGroup = new GameObject("" + _t.Print(-1, false));
            
            goGroup.transform.position = Vector3.zero;
            TextMesh textObj = (new GameObject("Info")
                {
                    transform =
                    {
                        parent = goGroup.transform, localPosition = new Vector3(0, -2, 0), localScale = Vector3.one * 0.8f
                    }
                })
                .AddComponent<TextMesh>();

            // Uses the font's own material so the TextMesh renders with that font's glyph texture.
            Font font = Resources.Load<Font>("Arimo");
            textObj.font = font;
            textObj.anchor = TextAnchor.MiddleCenter;
            textObj.alignment = TextAlignment.Center;
            textObj.GetComponent<Renderer>().material = font.material;
            
            textObj.characterSize = 0.1f;
            textObj.fontSize = 40;
            textObj.text = _t.Info();

            List<GOTermeDisplayer> list_gotd = new List<GOTermeDisplayer>();
            MthTermeGpBase termeGp = (_t as MthTermeGpBase);
            for (int ll_termeGp = 0; ll_termeGp < termeGp.LTerm.Count; ll_termeGp++)
            {
                list_gotd.Add(CreateDisplayer_LL(termeGp.LTerm[ll_termeGp]));
            }

            if (_t.Parent != null)
            {
                // Shows the current group itself; clicking it navigates to its parent.
                GOTermeDisplayer parent = CreateDisplayer_LL(_t);
                parent.gameObject.name = "Parent";
                parent.transform.parent = goGroup.transform;
                parent.transform.localPosition = new Vector3(0, 1, 0);
                parent.transform.localScale = Vector3.one * 0.75f;
                parent.m_GoDown = false;
                for (int ll_ = 0; ll_ < list_gotd.Count; ll_++)
                {
                    list_gotd[ll_].m_Root = parent;
                }
            }

            // Every displayer gets all the others in m_Bro, so with 3 children each holds 2.
            for (int ll_1 = 0; ll_1 < list_gotd.Count; ll_1++)
            {
                for (int ll_2 = 0; ll_2 < list_gotd.Count; ll_2++)
                {
                    if (ll_1 != ll_2)
                    {
                        list_gotd[ll_1].m_Bro.Add(list_gotd[ll_2]);
                    }
                }
            }
            float t = 0;
            float total_sizeX = 0;
            for (int ll_a = 0; ll_a < list_gotd.Count; ll_a++)
            {
                total_sizeX += list_gotd[ll_a].gameObject.GetComponent<Collider>().bounds.size.x;
            }
            // Adds a 0.5 gap between neighbours: widths 1, 2 and 1 give 4 + 2 × 0.5 = 5.
            total_sizeX += (list_gotd.Count - 1) * 0.5f;
            for (int ll_ = 0; ll_ < list_gotd.Count; ll_++)
            {
                float sizeX = list_gotd[ll_].gameObject.GetComponent<Collider>().bounds.size.x;
                list_gotd[ll_].transform.parent = goGroup.transform;
                // Centres the row on the group: continuing the widths 1, 2 and 1, x comes out as
                // −2, 0 and 2.
                float x = -(total_sizeX / 2) + t + sizeX / 2;
                t += sizeX + 0.5f;
                list_gotd[ll_].transform.localPosition = new Vector3(x, 0, 0);
            }
        }
    }

    public void SetTerme(MthTermeBase _t)
    {
        foreach (var comp in gameObject.GetComponents<Collider>())
        {
            // Removes earlier colliders so repeated calls do not stack them; Compute then adds a
            // fresh one.
            Destroy(comp);
        }
        m_Terme = _t;
        
        Compute();
    }
    
    public static GOTermeDisplayer CreateDisplayer_LL(MthTermeBase _t)
    {
        GameObject go = Instantiate(Resources.Load<GameObject>("TermeDisplayer"));
        GOTermeDisplayer termeDisplayer = go.GetComponent<GOTermeDisplayer>();
        termeDisplayer.SetTerme(_t);
        go.name = _t.Print();
        return termeDisplayer;
    }
}
