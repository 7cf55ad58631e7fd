/*
 * Creates bubbles for the scene. Awake publishes the instance in the static Inst. Each Create
 * method clones one prefab through Zenject's IInstantiator, parents it under m_InstanceDir or a
 * given parent, and fills it through the BkBubble setters before returning it. Icons are scene
 * objects found by enum name under IconBk and cloned.
 */
using System;
using UnityEngine;
using Zenject;

namespace VALROVIA.Basket
{
    public class BkBubbleMgr : MonoBehaviour
    {
        /// <summary>
        /// Null until Awake runs; if several managers exist, the last Awake wins.
        /// </summary>
        public static BkBubbleMgr Inst = null;
        /// <summary>
        /// Filled by Zenject; instantiating through it lets the clones receive injections too.
        /// </summary>
        [Inject] private IInstantiator instantiator = null;

        private void Awake()
        {
            Inst = this;
        }

        /// <summary>
        /// Each name must match a child object under IconBk, since InstantiateIcon and GetIcon look
        /// icons up by ToString().
        /// </summary>
        public enum IconEnum
        {
            Apple,
            Tree,
            Fish,
            Fisherman,
            Coin,
            Diams,
            Stone,
            Gold,
            Bee,
            Alea,
            Food,
            FoodA,
            FoodB,
            FoodC,
            Excavator,
            Candy,
        };

        public GameObject m_GOBubbleInt = null;
        public GameObject m_GOBubbleIcon = null;
        public GameObject m_GOBubbleIntIcon = null;
        public GameObject m_GOBubbleIntIconIcon = null;
        public GameObject m_GOBubbleIntIconIntIcon = null;
        public GameObject m_GOBubbleMap = null;
        public GameObject m_GOIconIcon = null;


        public GameObject InstantiateIcon(IconEnum _Icon)
        {
            // GameObject.Find with a path finds only active objects; if none matches, root is
            // null.
            var root = GameObject.Find("IconBk/" + _Icon.ToString());
            return instantiator.InstantiatePrefab(root);
        }

        public GameObject GetIcon(IconEnum _Icon)
        {
            // Returns the scene icon itself, not a copy.
            return GameObject.Find("IconBk/" + _Icon.ToString());
        }

        public BkBubble CreateBubbleInt(int _Num, Color _Col, System.Action _Action)
        {
            var _go = instantiator.InstantiatePrefab(m_GOBubbleInt);
            // Setting transform.parent keeps the clone's world position.
            _go.transform.parent = m_InstanceDir.transform;
            BkBubble result = _go.GetComponent<BkBubble>();
            // The bubble's Start runs after this method returns, padding the texts again and
            // resetting every sprite to white.
            result.SetInt1(_Num);
            result.SetColor1(_Col);
            result.SetAction(_Action);
            return result;
        }

        public BkBubble CreateBubbleIcon(IconEnum _Icon, Action _Action)
        {
            var _go = instantiator.InstantiatePrefab(m_GOBubbleIcon);
            _go.transform.parent = m_InstanceDir.transform;
            BkBubble result = _go.GetComponent<BkBubble>();
            result.SetIcon1(_Icon);
            result.SetAction(_Action);
            return result;
        }

        public BkBubble CreateBubbleIcon(string _Model, Action _Action)
        {
            var _go = instantiator.InstantiatePrefab(m_GOBubbleIcon);
            _go.transform.parent = m_InstanceDir.transform;
            BkBubble result = _go.GetComponent<BkBubble>();
            // SetModel1 builds the icon from the named BkModelBk model and colours the first text
            // only if the prefab has one.
            result.SetModel1(_Model);
            result.SetAction(_Action);
            return result;
        }

        public BkBubble CreateBubbleIcon(string _Model, int _Column, Action _Action)
        {
            var _go = instantiator.InstantiatePrefab(m_GOBubbleIcon);
            _go.transform.parent = m_InstanceDir.transform;
            BkBubble result = _go.GetComponent<BkBubble>();
            result.SetModel1(_Model, _Column);
            result.SetAction(_Action);
            return result;
        }

        public BkBubble CreateBubbleIntIcon(int _Num, string _Model, Action _Action, Transform parent = null)
        {
            var _go = instantiator.InstantiatePrefab(m_GOBubbleIntIcon);
            // Unity's null test falls back to m_InstanceDir when no parent is given.
            _go.transform.parent = parent ? parent : m_InstanceDir.transform;
            BkBubble result = _go.GetComponent<BkBubble>();
            result.SetInt1(_Num);
            // SetModel1 runs after SetInt1, so the number takes the model's colour.
            result.SetModel1(_Model);
            result.SetAction(_Action);
            return result;
        }

        public BkBubble CreateBubbleIntIconIcon(int _Num, String _Model1, String _Model2, Action _Action)
        {
            var _go = instantiator.InstantiatePrefab(m_GOBubbleIntIconIcon);
            _go.transform.parent = m_InstanceDir.transform;
            BkBubble result = _go.GetComponent<BkBubble>();
            result.SetInt1(_Num);
            result.SetModel1(_Model1);
            result.SetModel2(_Model2);
            result.SetAction(_Action);
            return result;
        }

        public BkBubble CreateBubbleIntIconIcon(int _Num, string _Model1, IconEnum _Icon2, Action _Action)
        {
            var _go = instantiator.InstantiatePrefab(m_GOBubbleIntIconIcon);
            _go.transform.parent = m_InstanceDir.transform;
            BkBubble result = _go.GetComponent<BkBubble>();
            result.SetInt1(_Num);
            result.SetModel1(_Model1);
            // Mixes a model in slot 1 with an enum icon in slot 2, so IconEnum2 then reports
            // _Icon2.
            result.SetIcon2(_Icon2);
            result.SetAction(_Action);
            return result;
        }

        public BkBubble CreateBubbleIntIconIntIcon(int _Num1, string _Model1, int _Num2, string _Model2, Action _Action)
        {
            var _go = instantiator.InstantiatePrefab(m_GOBubbleIntIconIntIcon);
            _go.transform.parent = m_InstanceDir.transform;
            BkBubble result = _go.GetComponent<BkBubble>();
            result.SetInt1(_Num1);
            result.SetModel1(_Model1);
            result.SetInt2(_Num2);
            result.SetModel2(_Model2);
            result.SetAction(_Action);
            return result;
        }

        public BkBubble CreateBubbleMap(IconEnum icon, Action action = null)
        {
            var go = instantiator.InstantiatePrefab(m_GOBubbleMap);
            go.transform.parent = m_InstanceDir.transform;
            BkBubble result = go.GetComponent<BkBubble>();
            result.SetIcon1(icon);
            result.SetAction(action);
            return result;
        }

        /// <summary>
        /// Default parent of every created bubble except CreateBubbleIntIcon given a parent; its
        /// transform is read, so it must be assigned.
        /// </summary>
        public GameObject m_InstanceDir = null;
    }
}
