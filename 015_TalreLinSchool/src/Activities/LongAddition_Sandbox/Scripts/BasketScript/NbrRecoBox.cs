/*
 * Holds one rectangular area where a single digit can be written, together with the recognition
 * result for it. Prepare places the object at the bounds' centre and stores the bounds, and
 * Contains lets a manager find which box a point falls in. SetRecognitionResult fills in the value
 * and model name from NbrRecoLetterBk and shows the digit sprite. Reset clears them back to -1 and
 * an empty name and hides the sprite.
 */
using System;
using TalreLin.School.Utilities;
using UnityEngine;


namespace TalreLin.School.Activities.LongAddition_Sandbox.Scripts.BasketScript
{
    [Obsolete]
    public class NbrRecoBox : MonoBehaviour
    {
        Bounds m_Bounds = new Bounds();

        public int m_Value = -1;
        public string m_ModelName = "";
        public DateTime m_RecoTimeStamp = DateTime.MinValue;
        public bool m_RecoDone = false;
        [SerializeField]
        SpriteRenderer m_SpriteNbr;

        public void Prepare(Bounds _Bds)
        {
            transform.localPosition = _Bds.center;
            // Shifts the bounds by the difference between the box's world and local position, so
            // the stored bounds follow where the object actually sits in the world.
            Vector3 diff = transform.position - transform.localPosition;
            _Bds.center += diff;
            m_Bounds = _Bds;

            Vector3 max = m_Bounds.max;
            // Stretching z from -10000 to 10000 means a point whose depth lies in that range only
            // needs to fall within the x and y extent.
            max.z = 10000;
            m_Bounds.max = max;

            Vector3 min = m_Bounds.min;
            min.z = -10000;
            m_Bounds.min = min;
            Reset();
        }

        public void UpdateBounds(Bounds _Bds)
        {
            // Unlike Prepare, the bounds are stored as given, without moving the object or
            // shifting them by its world offset.
            m_Bounds = _Bds;
            Vector3 max = m_Bounds.max;
            max.z = 10000;
            m_Bounds.max = max;

            Vector3 min = m_Bounds.min;
            min.z = -10000;
            m_Bounds.min = min;
        }

        public void PrepareForce(Bounds _bounds)
        {
            // Moves the object to the centre in world space and flattens the stored centre to z =
            // 0. Unlike Prepare, it leaves the z extent as given.
            transform.position = _bounds.center;
            Vector3 vecCenter = _bounds.center;
            vecCenter.z = 0;
            _bounds.center = vecCenter;
            m_Bounds = _bounds;
            Reset();
        }

        public void OnDrawGizmos()
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireCube(m_Bounds.center, m_Bounds.size);
        }

        public bool Contains(Vector3 Pos)
        {
            return m_Bounds.Contains(Pos);
        }

        public void Reset()
        {
            m_RecoDone = false;
            // -1 marks a box that holds no recognised digit.
            m_Value = -1;
            m_ModelName = "";
            m_SpriteNbr.enabled = false;
            m_RecoTimeStamp = DateTime.MinValue;
        }

        public void SetRecognitionResult(int _NumModelFound)
        {
            m_RecoDone = true;
            // Local clock time of the recognition. Reset puts it back to DateTime.MinValue.
            m_RecoTimeStamp = DateTime.Now;

            m_ModelName = NbrRecoLetterBk.Inst.m_LLetter[_NumModelFound].m_Name;
            m_ModelName.EndsWith("Inv");
            m_Value = NbrRecoLetterBk.Inst.m_LLetter[_NumModelFound].GetNum();

            // The sprite is chosen from the numeric value, not from the model name.
            m_SpriteNbr.sprite = NumberTextureUtility.GetSprite(m_Value);
            m_SpriteNbr.enabled = true;
        }

    }

}
