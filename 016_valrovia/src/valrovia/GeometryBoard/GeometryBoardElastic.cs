/*
 * Keeps a closed outline through an ordered list of ElasticPoint objects and draws it with a line,
 * edge colliders and an optional filled mesh. Point i owns the renderer vertex and the trigger
 * collider for the edge from point i to the next, and the last edge wraps back to the first.
 * SetupLines redraws every edge and rebuilds the fill a frame later. It also updates the midpoint
 * marker and the corner angles. It is subscribed to the first point's onAdjustingCoordEvent, so
 * moving that point refreshes the shape. DestroyThis removes the points one by one and then the
 * object, and while it runs selection, adding, DragFinish and GetData are ignored.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.GeometryBoard.Extentions;

namespace VALROVIA.GeometryBoard
{
    /// <summary>
    /// ゴム線
    /// </summary>
    public class GeometryBoardElastic : MonoBehaviour
    {
        private GeometryBoardController controller;
        private Animator myAnimator;
        /// <summary>
        /// Ordered corners of the shape; the collider at the same index in myColList covers the
        /// edge from that corner to the next, with the last wrapping to the first.
        /// </summary>
        private List<ElasticPoint> elasticPointList = new List<ElasticPoint>();
        private List<BoxCollider2D> myColList = new List<BoxCollider2D>();

        [SerializeField] private UILineRenderer myLineRendrer;
        [SerializeField] private Transform colParent;
        private bool isSelected = false;
        private bool isFill = false;

        [SerializeField] private MeshFilter myGeoMesh;
        [SerializeField] private ParticleSystem fxGeoMeshFlake;
        /// <summary>
        /// Target alpha for the fill: 0.4 when selected, 0.2 when not, and 0 until SetSelected
        /// first runs.
        /// </summary>
        private float geoMeshOpacity;
        private Coroutine setGeoMeshCoroutine = null;

        [SerializeField] private GameObject remindPoint;

        public Color color { get; private set; }

        /// <summary>
        /// Set once DestroyThis starts; while it is non-null, SetSelected, AddPoint, DragFinish and
        /// GetData do nothing.
        /// </summary>
        private Coroutine destroyThisCoroutine = null;

        private AudioSource myAudioSource;

        private void Awake()
        {
            controller = FindObjectOfType<GeometryBoardController>();
            // A new material per instance means colour and opacity tweens on one shape leave the
            // others unchanged.
            myGeoMesh.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Custom/DoubleSide"));
            myAnimator = GetComponent<Animator>();
            myAudioSource = GetComponent<AudioSource>();
        }

        private void OnDestroy()
        {
            // Only the first point is subscribed to SetupLines, so only it is unhooked here.
            if (elasticPointList.Count > 0)
            {
                elasticPointList[0].onAdjustingCoordEvent -= SetupLines;
            }
        }

        public void Init(Color _color)
        {
            this.color = _color;
            myLineRendrer.color = _color;
            remindPoint.GetComponent<Image>().color = _color;
            // The fill takes the current geoMeshOpacity as alpha, which is 0 if SetSelected has
            // not run yet.
            myGeoMesh.GetComponent<MeshRenderer>().material.color = new Color(_color.r, _color.g, _color.b, geoMeshOpacity);
            var main = fxGeoMeshFlake.main;
            main.startColor = _color;
        }

        public void SetSelected(bool selected)
        {
            if (destroyThisCoroutine != null)
            {
                return;
            }

            this.isSelected = selected;

            // Selected lines tween to 4 units thick and unselected ones to 1.5, over 0.15 s.
            float thickness = selected ? 4f : 1.5f;
            DOTween.To(() => myLineRendrer.LineThickness,
                x => myLineRendrer.LineThickness = x,
                thickness, 0.15f).SetEase(Ease.Linear);

            geoMeshOpacity = selected ? 0.4f : 0.2f;
            // The new opacity reaches the mesh only while fill is on; otherwise it waits for the
            // next ShowHideGeoMesh.
            if (isFill)
            {
                ShowHideGeoMesh();
            }

            foreach (var p in elasticPointList)
            {
                p.SetSelected(selected);
            }
        }

        /// <summary>
        /// Appends the point, or inserts it right after the point that owns the collider
        /// _targetCol, so it splits that edge. Example: with points A, B, C and the collider of
        /// edge B→C, the list becomes A, B, N, C. If no collider matches, the index is -1 and the
        /// point goes to the front. A point already in the shape is ignored.
        /// </summary>
        public void AddPoint(ElasticPoint _newPoint, Transform _targetCol = null)
        {
            if (destroyThisCoroutine != null || elasticPointList.Contains(_newPoint))
            {
                return;
            }

            var newCol = CreateNewCol();
            // The renderer gains one vertex per point; SetupLines writes its value.
            myLineRendrer.Points.Add(Vector2.zero);

            if (_targetCol == null)
            {
                elasticPointList.Add(_newPoint);
                myColList.Add(newCol);
            }
            else
            {
                int index = myColList.IndexOf(myColList.Where(c => c.transform == _targetCol).FirstOrDefault());
                elasticPointList.Insert(index + 1, _newPoint);
                myColList.Insert(index + 1, newCol);
            }

            // An insert at the front changes which point is first; removing the handler before
            // adding it keeps that point subscribed only once.
            elasticPointList[0].onAdjustingCoordEvent -= SetupLines;
            elasticPointList[0].onAdjustingCoordEvent += SetupLines;
            SetupLines();
        }

        public void RemovePoint(ElasticPoint point)
        {
            if (!elasticPointList.Contains(point))
            {
                return;
            }

            point.DestroyPoint();

            // The collider shares the point's index, so it is found before the point leaves the
            // list.
            var tarCol = myColList[elasticPointList.IndexOf(point)];
            myColList.Remove(tarCol);
            Destroy(tarCol.gameObject);
            elasticPointList.Remove(point);

            // Any vertex can be dropped, because SetupLines rewrites all that remain.
            myLineRendrer.Points.RemoveAt(myLineRendrer.Points.Count - 1);
            if (elasticPointList.Count > 0)
            {
                elasticPointList[0].onAdjustingCoordEvent -= SetupLines;
                elasticPointList[0].onAdjustingCoordEvent += SetupLines;
            }

            // SetupLines does nothing below two points, so a lone point would leave the old edges
            // on screen; the vertices and colliders are flattened to zero instead.
            if (elasticPointList.Count == 1)
            {
                for (int i = 0; i < myLineRendrer.Points.Count; i++)
                {
                    myLineRendrer.SetPosition(i, Vector2.zero);
                }
                for (int i = 0; i < myColList.Count; i++)
                {
                    myColList[i].size = Vector2.zero;
                }
                return;
            }
            else if (elasticPointList.Count > 1)
            {
                SetupLines();
            }
            else if (elasticPointList.Count < 1)
            {
                // With no points left the shape removes itself.
                DestroyThis();
            }
        }

        /// <summary>
        /// Edge colliders are triggers under colParent with a RectTransform, so SetLineCollider can
        /// place them by anchored position.
        /// </summary>
        private BoxCollider2D CreateNewCol()
        {
            var newColGo = new GameObject("col");
            newColGo.transform.SetParent(colParent, false);
            newColGo.AddComponent<RectTransform>();
            var newCol = newColGo.AddComponent<BoxCollider2D>();
            newCol.isTrigger = true;

            return newCol;
        }

        public void DestroyThis()
        {
            if (destroyThisCoroutine != null)
            {
                return;
            }

            destroyThisCoroutine = StartCoroutine(DestroyThisCoroun());
        }

        IEnumerator DestroyThisCoroun()
        {
            if (isFill)
            {
                SetGeoMeshFill(false);
            }

            // The list is copied because RemovePoint shrinks elasticPointList during the loop.
            var tmpList = new List<ElasticPoint>(elasticPointList);
            foreach (var point in tmpList)
            {
                RemovePoint(point);

                // Points vanish 0.02 s apart; after the last one the object stays two more seconds
                // before it is destroyed.
                yield return new WaitForSeconds(0.02f);
            }

            yield return new WaitForSeconds(2f);

            Destroy(gameObject);
        }

        /// <summary>
        /// Draws every edge i→i+1 and wraps the last to the first, so three points give edges 0→1,
        /// 1→2 and 2→0. The marker and the angles are updated afterwards.
        /// </summary>
        public void SetupLines()
        {
            if (elasticPointList.Count < 2)
            {
                return;
            }

            for (int i = 0; i < elasticPointList.Count; i++)
            {
                var currentGeoPoint = elasticPointList[i];
                ElasticPoint nextGeoPoint;
                if (i < elasticPointList.Count - 1)
                {
                    nextGeoPoint = elasticPointList[i + 1];
                }
                else
                {
                    nextGeoPoint = elasticPointList[0];
                }

                SetLinePositions(currentGeoPoint, nextGeoPoint);
            }

            SetRemindPointPos();
            ShowAngles();
        }

        private void SetRemindPointPos()
        {
            // Only a two-point shape uses the marker, which sits at the midpoint: points at (0,0)
            // and (100,40) put it at (50,20).
            if (elasticPointList.Count > 2)
            {
                return;
            }

            Vector2 pos0 = elasticPointList[0].GetComponent<RectTransform>().anchoredPosition;
            Vector2 pos1 = elasticPointList[1].GetComponent<RectTransform>().anchoredPosition;
            Vector2 remindPos = (pos0 + pos1) / 2;

            remindPoint.GetComponent<RectTransform>().anchoredPosition = remindPos;
        }

        private void ShowAngles()
        {
            if (elasticPointList.Count < 3)
            {
                foreach (var point in elasticPointList)
                {
                    point.SetAngle(0);
                }
                return;
            }
            var posList = elasticPointList.Select(p => p.rectTransform.anchoredPosition).ToList();

            // Angle i goes to point i+1, wrapping: with three points, angles 0, 1 and 2 land on
            // points 1, 2 and 0.
            List<int> angleList = GeometryShapeDetector.GetGeometryAngles(posList);
            for (int i = 0; i < angleList.Count; i++)
            {
                var tarIndex = (i + 1) % elasticPointList.Count;
                elasticPointList[tarIndex].SetAngle(angleList[i]);
            }
        }

        /// <summary>
        /// Merges coincident neighbours, redraws, blinks the points in order, and plays the remind
        /// animation when two points remain.
        /// </summary>
        public void DragFinish()
        {
            if (destroyThisCoroutine != null)
            {
                return;
            }

            CleanPoints();
            SetupLines();
            StartCoroutine(GeoPointBlinkCoroutine());

            if (elasticPointList.Count == 2)
            {
                myAnimator.SetTrigger("remind");
            }
        }

        private void CleanPoints()
        {
            int count = elasticPointList.Count;
            if (count < 2)
            {
                return;
            }
            // With two points, the pairs 0→1 and 1→0 are the same pair; checking it once avoids
            // marking both points.
            if (count == 2)
            {
                count--;
            }

            List<ElasticPoint> tobeDestroyList = new List<ElasticPoint>();

            for (int i = 0; i < count; i++)
            {
                var p0 = elasticPointList[i];
                var p1 = elasticPointList[(i + 1) % elasticPointList.Count];

                var dist = Vector2.Distance(p0.transform.position, p1.transform.position);

                // A point closer than 0.01 world units to its successor is removed, and the
                // successor stays.
                if (dist < 0.01f)
                {
                    tobeDestroyList.Add(p0);
                }
            }

            foreach (var point in tobeDestroyList)
            {
                RemovePoint(point);
            }
        }

        private IEnumerator GeoPointBlinkCoroutine()
        {
            for (int i = 0; i < elasticPointList.Count; i++)
            {
                elasticPointList[i].GetComponent<ElasticPoint>().PlayAnimation("blink");
                yield return new WaitForSeconds(0.03f);
            }
        }

        private void SetLinePositions(ElasticPoint startPoint, ElasticPoint endPoint)
        {
            Vector2 startPos = startPoint.GetComponent<RectTransform>().anchoredPosition;
            Vector2 endPos = endPoint.GetComponent<RectTransform>().anchoredPosition;

            int startIndex, endIndex;
            startIndex = elasticPointList.IndexOf(startPoint);
            // On the closing edge the end position goes to the renderer's last vertex instead of
            // index 0, so index 0 keeps the first point's position.
            endIndex = startIndex < elasticPointList.Count - 1 ? elasticPointList.IndexOf(endPoint) : myLineRendrer.Points.Count - 1;

            myLineRendrer.SetPosition(startIndex, startPos);
            myLineRendrer.SetPosition(endIndex, endPos);

            SetLineCollider(startPos, endPos, startIndex);

            // The fill mesh is rebuilt a frame later from the renderer's vertices.
            setGeoMeshCoroutine = StartCoroutine(SetGeoMeshCorou());
        }

        private void SetLineCollider(Vector2 startPos, Vector2 endPos, int colIndex)
        {
            var tarCol = myColList[colIndex];

            // The length is rounded to one decimal, and the collider is 18 units thick and centred
            // on the edge.
            float dist = (float)System.Math.Round(Vector2.Distance(startPos, endPos), 1);
            tarCol.size = new Vector2(dist, 18f);

            var centerPos = (startPos + endPos) / 2;
            tarCol.GetComponent<RectTransform>().anchoredPosition = new Vector3(centerPos.x, centerPos.y, 0);

            // The slope comes from absolute differences and turns negative when the edge falls
            // from left to right. Example: (0,0)→(10,10) gives 45°, (10,0)→(0,10) gives −45°, and
            // a vertical edge gives 90° because its slope is infinite.
            float slope = Mathf.Abs(startPos.y - endPos.y) / Mathf.Abs(startPos.x - endPos.x);
            if ((startPos.y < endPos.y && startPos.x > endPos.x)
                || (endPos.y < startPos.y && endPos.x > startPos.x))
            {
                slope *= -1;
            }

            var angle = 180f / Mathf.PI * Mathf.Atan(slope);

            // Two equal endpoints give 0/0 and a NaN angle, so the collider keeps its previous
            // rotation.
            if (!float.IsNaN(angle))
            {
                tarCol.transform.eulerAngles = new Vector3(0, 0, angle);
            }
        }

        public void SetGeoMeshFill(bool b)
        {
            isFill = b;
            ShowHideGeoMesh();
        }

        public void AutoFillGeoMesh()
        {
            // Flips fill, where SetGeoMeshFill sets it to a given value.
            isFill = !isFill;
            ShowHideGeoMesh();
        }

        private void ShowHideGeoMesh()
        {
            // Flakes and the looping sound run only while the shape is both filled and selected.
            if (isSelected && isFill)
            {
                AudioFadeIn();
                fxGeoMeshFlake.Play();
            }
            else
            {
                AudioFadeOut();
                fxGeoMeshFlake.Stop();
            }

            // The fill fades over 0.4 s to geoMeshOpacity, or to transparent when fill is off.
            float opacity = isFill ? geoMeshOpacity : 0;
            Color orginColor = myGeoMesh.GetComponent<MeshRenderer>().material.color;
            var _color = new Color(orginColor.r, orginColor.g, orginColor.b, opacity);
            myGeoMesh.GetComponent<MeshRenderer>().material.DOColor(_color, 0.4f);
        }

        private IEnumerator SetGeoMeshCorou()
        {
            // Waiting a frame lets the whole SetupLines pass write its vertices first.
            yield return null;

            List<Vector2> newVertices = new List<Vector2>();
            foreach (var p in myLineRendrer.Points)
            {
                // Repeated positions are dropped so the triangulator gets each corner once.
                if (!newVertices.Contains(p))
                {
                    newVertices.Add(p);
                }
            }

            var tmpMesh = myGeoMesh.GetComponent<MeshFilter>().mesh;
            // Triangles are cleared first so old indices never point past a shorter new vertex
            // list.
            tmpMesh.SetTriangles(new List<int>(), 0);

            List<Vector3> verts = new List<Vector3>();
            int vCount = newVertices.Count;
            for (int i = 0; i < vCount; i++)
            {
                Vector2 p = newVertices[i];
                verts.Add(new Vector3(p.x, p.y));
            }
            tmpMesh.SetVertices(verts);

            var tr = new Triangulator(newVertices.ToArray());
            var triangles = tr.Triangulate();

            var newTriangles = triangles.ToList();
            tmpMesh.SetTriangles(newTriangles, 0);

            setGeoMeshCoroutine = null;
        }

        public bool CheckIsFill()
        {
            return isFill;
        }

        public List<ElasticPoint> GetPointList()
        {
            // Returns the live list, not a copy.
            return elasticPointList;
        }

        /// <summary>
        /// Returns null while the shape is being destroyed. Otherwise it holds the coordinates,
        /// angles and shape type taken from the points in list order.
        /// </summary>
        public GeometryBoardData.ElasticData GetData()
        {
            if (destroyThisCoroutine != null)
            {
                return null;
            }

            var newData = new GeometryBoardData.ElasticData();
            newData.color = this.color;

            newData.isFill = CheckIsFill();
            var _vector2List = new List<Vector2>();
            foreach (var point in elasticPointList)
            {
                newData.CoordList.Add(point.CurrentCoordinate);
                _vector2List.Add(point.rectTransform.anchoredPosition);
            }

            newData.angles = GeometryShapeDetector.GetGeometryAngles(_vector2List);
            newData.geometryType = GeometryShapeDetector.GetGeometryType(_vector2List);

            return newData;
        }

        private void AudioFadeIn()
        {
            myAudioSource.Play();

            // Volume rises to 0.1 over 0.3 s.
            DOTween.To(() => myAudioSource.volume,
                x => myAudioSource.volume = x,
                0.1f, 0.3f);
        }

        private void AudioFadeOut()
        {
            // The source stops only after the volume reaches zero.
            DOTween.To(() => myAudioSource.volume,
                x => myAudioSource.volume = x,
                0, 0.3f)
                .OnComplete(() => myAudioSource.Stop());
        }
    }
}
