/*
 * MonoBehaviour that drives a timetable of scene animations from the mini-game clock. On the first
 * Update it builds a list of JojoAnimInstance entries, each binding a prototype to a start time,
 * end time, day mask and period. Every frame it hides all instances and lets each one play for the
 * time read from m_DateTimeManger. It records the horizontal extent of instances for which
 * IsAnimOfJuju is true, then shows only those whose m_AnimIsVisiblethisFrame is set. GetJojoXMin
 * and GetJojoXMax expose that extent from the latest Update.
 */
using System.Collections.Generic;
using UnityEngine;

using System;

using TalreLin.School.Activities;

using TalreLin.School.Activities.Time_MiniGame.DateTime;

namespace TalreLin.School.Activities.Time_MiniGame.StageSet.Jojo {
    using DateTime = System.DateTime;

    public class JojoAnimationManager : MonoBehaviour {

        /// <summary>
        /// Clock source read on every Update, so it must be assigned in the Inspector.
        /// </summary>
        [SerializeField] private DateTimeManager m_DateTimeManger;

        /// <summary>
        /// Filled lazily: when the list is empty at Update, CreateAnim populates it, so the
        /// schedule is built on the first frame.
        /// </summary>
        public List<JojoAnimInstance>   m_LAnim = new List<JojoAnimInstance>();

        private float   jojoXMin;
        private float   jojoXMax;

        public void Update() {
            if (m_LAnim.Count == 0) {
                CreateAnim();
            }
            DateTime T = m_DateTimeManger.GetDateTime();
            //=================================================
            // Toutes les animations ne sont pas visibles
            for(int i = 0 ; i < m_LAnim.Count ; i++) {
                // Reset before playing so that visibility depends only on this frame's Play
                // results; instances outside their window stay hidden.
                m_LAnim[i].m_AnimIsVisiblethisFrame = false;
                m_LAnim[i].SetVisible(false);
            }
            // If no matching instance plays, GetJojoXMin returns float.MaxValue and GetJojoXMax
            // returns float.MinValue, so the minimum exceeds the maximum in that case.
            jojoXMin = float.MaxValue;
            jojoXMax = float.MinValue;

            // Test de presence et dessin d'animation
            Vector3     CurPos = Camera.main.transform.position;
            // CurPos starts at the main camera position and is passed by reference through every
            // Play call in turn, so each instance receives the value left by the previous one. It
            // is read for the extent only after a Play that returns true.
            for(int i = 0 ; i < m_LAnim.Count ; i++) {
                if(m_LAnim[i].Play(ref CurPos, T)) {

                    if(m_LAnim[i].IsAnimOfJuju()) {
                        if(CurPos.x < jojoXMin) {
                            jojoXMin = CurPos.x;
                        }
                        if(CurPos.x > jojoXMax) {
                            jojoXMax = CurPos.x;
                        }
                    }
                }
            }
            // Dessine les animations des le dessin des premieres
            for(int i = 0 ; i < m_LAnim.Count ; i++) {
                // Showing happens in a separate pass after all instances have played, so an
                // instance hidden in the first pass and shown here ends the frame visible.
                if (m_LAnim[i].m_AnimIsVisiblethisFrame == true) {
                    m_LAnim[i].SetVisible(true);
                }
            }
        }

        public float GetJojoXMin() {
            return jojoXMin;
        }

        public float GetJojoXMax() {
            return jojoXMax;
        }

        /// <summary>
        /// Only CreateWorkDay is called; it also registers weekend, every-day and absolute-date
        /// entries.
        /// </summary>
        private void CreateAnim() {
            CreateWorkDay();
        }

        private void CreateWorkDay() {

            //==================================================================================
            // Creation des horaires de base
            DateTime    Time_StartBase_Reveil= DateTimeUtil.Create(7,30,00,00);
            // Juju se lève 5 secondes
            DateTime    Time_StartBase_Baille = DateTimeUtil.Create(7,30,05,00);
            // Juju se lève 15 secondes
            DateTime    Time_StartBase_Lever = DateTimeUtil.Create(7,30,20,00);
            // Juju prend le petit dej 
            DateTime    Time_StartBase_Breakfast = DateTimeUtil.Create(7,55,00,00);
            // Juju vient de finsir le p&de
            DateTime    Time_StartBase_RecupMail = DateTimeUtil.Create(8,00,00,00);
            // Juju vient de pisser
            DateTime    Time_StartBase_Pipi = DateTimeUtil.Create(8,03,00,00);
            // Juju a fini de prendre soin de ses tetes
            DateTime    Time_StartBase_Teeth = DateTimeUtil.Create(8,06,00,00);
            // Juju a fini de se coiffer
            DateTime    Time_StartBase_Coiffure = DateTimeUtil.Create(8,09,00,00);
            // Juju part faire a velo
            DateTime    Time_StartBase_Vtaf = DateTimeUtil.Create(8,11,00,00);
            DateTime    Time_StartBase_Teeth2 = DateTimeUtil.Create(21,00,00,00);
            DateTime    Time_StartBase_Teeth3 = DateTimeUtil.Create(21,03,00,00);
            DateTime    Time_StartBase_Read = DateTimeUtil.Create(21,30,00,00);
            // The night is split across the day boundary: sleep runs from 21:30 to 23:59:59.999
            // and again from 00:00 to 7:30.
            DateTime    Time_StartBase_Sleep = DateTimeUtil.Create(23,59,59,999);
            DateTime    Time_StartBase_Awake = DateTimeUtil.Create( 0, 00, 00, 00);

            // Morning entries are chained so that each end time is the next start time, leaving no
            // gap and no overlap. The trailing number is the period handed to the instance; when
            // omitted it defaults to -1.
            AddAnim("Juju-Reveil", Time_StartBase_Reveil, Time_StartBase_Baille, DateTimeUtil.DayMask.EveryDay, 5);
            AddAnim("Juju-Baille", Time_StartBase_Baille, Time_StartBase_Lever, DateTimeUtil.DayMask.EveryDay, 10);
            AddAnim(new JojoAnimProtoBreakfast("Juju-Breakfast"), Time_StartBase_Lever, Time_StartBase_Breakfast, DateTimeUtil.DayMask.EveryDay, 10);
            AddAnim("Juju-Mail", Time_StartBase_Breakfast, Time_StartBase_RecupMail, DateTimeUtil.DayMask.EveryDay, 1);
            AddAnim("Juju-Pipi", Time_StartBase_RecupMail, Time_StartBase_Pipi, DateTimeUtil.DayMask.EveryDay, 0.5f);
            AddAnim(new JojoAnimProtoTeeth("Juju-Teeth"), Time_StartBase_Pipi, Time_StartBase_Teeth, DateTimeUtil.DayMask.EveryDay, 0.25f);
            AddAnim("Juju-Coiffure", Time_StartBase_Teeth, Time_StartBase_Coiffure, DateTimeUtil.DayMask.EveryDay, 1);
            // Work days only, and no period is given.
            AddAnim("Bike", Time_StartBase_Coiffure, Time_StartBase_Vtaf, DateTimeUtil.DayMask.OnlyWorkDay);

            DateTime FirstStart, FirstEnd;
            // The work-day chain starts where the bike entry ends and moves FirstStart to the
            // previous FirstEnd each step: 8:11 to 9:11, 10:11, 11:11, 12:11, 12:21, 13:11, 14:11,
            // 14:21, 15:21, ending at 16:21.
            FirstStart = Time_StartBase_Vtaf;
            FirstEnd = FirstStart + new TimeSpan(1,00,00);
            AddAnim("Eleves-Lecture", FirstStart, FirstEnd, DateTimeUtil.DayMask.OnlyWorkDay, 2);
            FirstStart = FirstEnd;
            FirstEnd = FirstStart + new TimeSpan(1,00,00);
            AddAnim("Eleves-Tableau", FirstStart, FirstEnd, DateTimeUtil.DayMask.OnlyWorkDay, 2);
            FirstStart = FirstEnd;
            FirstEnd = FirstStart + new TimeSpan(1,00,00);
            AddAnim("Eleves-Ecoute", FirstStart, FirstEnd, DateTimeUtil.DayMask.OnlyWorkDay, 2);
            FirstStart = FirstEnd;
            FirstEnd = FirstStart + new TimeSpan(1,00,00);
            AddAnim("Eleves-Ukulele", FirstStart, FirstEnd, DateTimeUtil.DayMask.OnlyWorkDay, 2);
            FirstStart = FirstEnd;
            FirstEnd = FirstStart + new TimeSpan(0,10,00);
            AddAnim("Eleves-Plafond", FirstStart, FirstEnd, DateTimeUtil.DayMask.OnlyWorkDay, 2);
            FirstStart = FirstEnd;
            FirstEnd = FirstStart + new TimeSpan(0,50,00);
            AddAnim("Eleves-Bordel", FirstStart, FirstEnd, DateTimeUtil.DayMask.OnlyWorkDay, 2);
            FirstStart = FirstEnd;
            FirstEnd = FirstStart + new TimeSpan(1,00,00);
            AddAnim("Eleves-Recre", FirstStart, FirstEnd, DateTimeUtil.DayMask.OnlyWorkDay, 1f);
            FirstStart = FirstEnd;
            FirstEnd = FirstStart + new TimeSpan(0,10,00);
            AddAnim("Eleves-FinRecre", FirstStart, FirstEnd, DateTimeUtil.DayMask.OnlyWorkDay, 1);
            FirstStart = FirstEnd;
            FirstEnd = FirstStart + new TimeSpan(1,00,00);
            AddAnim("Eleves-Sieste", FirstStart, FirstEnd, DateTimeUtil.DayMask.OnlyWorkDay, 2);
            FirstStart = FirstEnd;
            FirstEnd = FirstStart + new TimeSpan(1,00,00);
            AddAnim("Jojo-Tobbo", FirstStart, FirstEnd, DateTimeUtil.DayMask.OnlyWorkDay, 2);

            // These fixed-hour entries are independent of the chain and overlap it on every day.
            FirstStart = new DateTime(1,1,1, 5, 15, 0);
            FirstEnd = new DateTime(1,1,1,20, 45, 0);
            AddAnim("PoissonAnim", FirstStart, FirstEnd, DateTimeUtil.DayMask.EveryDay, 2);
            FirstStart = new DateTime(1,1,1, 20, 30, 00);
            FirstEnd = new DateTime(1,1,1, 20, 45, 00);
            AddAnim("Balayeur-Balaie", FirstStart, FirstEnd, DateTimeUtil.DayMask.EveryDay, 2);

            // A new prototype object is created here, so this evening teeth entry does not share
            // its prototype with the morning one.
            AddAnim(new JojoAnimProtoTeeth("Juju-Teeth"), Time_StartBase_Teeth2, Time_StartBase_Teeth3, DateTimeUtil.DayMask.EveryDay, 0.25f);

            AddAnim("Juju-ReadBed", Time_StartBase_Teeth3, Time_StartBase_Read, DateTimeUtil.DayMask.EveryDay, 1);
            AddAnim(new JojoAnimProtoSleep("Juju-Sleep"), Time_StartBase_Read, Time_StartBase_Sleep, DateTimeUtil.DayMask.EveryDay, 4f);
            AddAnim(new JojoAnimProtoSleep("Juju-Sleep"), Time_StartBase_Awake, Time_StartBase_Reveil, DateTimeUtil.DayMask.EveryDay, 4f);

            // Toute la journée !!!

            FirstEnd = Time_StartBase_Coiffure;
            // The weekend chain restarts from the end of the hair entry at 8:09: 8:09 to 9:09,
            // 9:09 to 10:09, then 10:09 to 11:11.
            FirstStart = FirstEnd;
            FirstEnd = FirstStart + new TimeSpan(1,00,00);
            AddAnim("Juju-Nap", FirstStart, FirstEnd, DateTimeUtil.DayMask.OnlyWeekEnd, 2);
            FirstStart = FirstEnd;
            FirstEnd = FirstStart + new TimeSpan(1,00,00);
            AddAnim("Juju-Read", FirstStart, FirstEnd, DateTimeUtil.DayMask.OnlyWeekEnd, 1);
            FirstStart = FirstEnd;
            FirstEnd = FirstStart + new TimeSpan(1,02,00);
            AddAnim("Juju-MenageVitres", FirstStart, FirstEnd, DateTimeUtil.DayMask.OnlyWeekEnd, 1);
            // Steps back two minutes so the door entry fills the last two minutes of the previous
            // one, 11:09 to 11:11.
            FirstStart = FirstEnd - new TimeSpan(0,2,00);
            FirstEnd = FirstStart + new TimeSpan(0,2,00);
            AddAnim("Gege-porte", FirstStart, FirstEnd, DateTimeUtil.DayMask.OnlyWeekEnd, 1);
            FirstStart = FirstEnd;
            // TaSonnette keeps 11:11 so the talk entry can run from there to the end of the coffee
            // entry, 12:01:02, overlapping both the two-second entry and the coffee entry.
            DateTime    TaSonnette = FirstStart;
            FirstEnd = FirstStart + new TimeSpan(0,0,2);
            AddAnim("Gege-Legume", FirstStart, FirstEnd, DateTimeUtil.DayMask.OnlyWeekEnd, 1);
            FirstStart = FirstEnd;
            FirstEnd = FirstStart + new TimeSpan(00,50,00);
            AddAnim("Gege-Cafe", FirstStart, FirstEnd, DateTimeUtil.DayMask.OnlyWeekEnd, 2);
            AddAnim("Juju-TalkB", TaSonnette, FirstEnd, DateTimeUtil.DayMask.OnlyWeekEnd, 2);
            FirstStart = FirstEnd;
            FirstEnd = FirstStart + new TimeSpan(1,00,00);
            AddAnim("Juju-Eat", FirstStart, FirstEnd, DateTimeUtil.DayMask.OnlyWeekEnd, 1);
            FirstStart = FirstEnd;
            FirstEnd = FirstStart + new TimeSpan(1,00,00);
            AddAnim("Juju-Gym", FirstStart, FirstEnd, DateTimeUtil.DayMask.OnlyWeekEnd, 1);
            FirstStart = FirstEnd;
            FirstEnd = FirstStart + new TimeSpan(0,49,00);
            // Two entries share the same weekend window, 14:01:02 to 14:50:02.
            AddAnim("Juju-Crepes", FirstStart, FirstEnd, DateTimeUtil.DayMask.OnlyWeekEnd, 3);
            AddAnim("PlaqueChauff", FirstStart, FirstEnd, DateTimeUtil.DayMask.OnlyWeekEnd, 3);

            UnityEngine.Debug.Log("PlaqueChauff fini: "+FirstEnd);

            FirstStart = FirstEnd;
            FirstEnd = FirstStart + new TimeSpan(1,00,00);
            // Absolute-date entries carry full calendar dates with DayMask.AbsoluteDate; this one
            // starts at 14:50:02, the clock time at which the weekend crepes entry ends.
            FirstStart = new DateTime(2017,7, 15,  14, 50, 02);
            FirstEnd = FirstStart + new TimeSpan(0,00,10);
            AddAnim("Juju-CrepesMur", FirstStart, FirstEnd, DateTimeUtil.DayMask.AbsoluteDate, 10);
            FirstStart = FirstEnd;
            FirstEnd = new DateTime(2017,7, 15,  15, 10, 02);
            AddAnim("Juju-Crepes", FirstStart, FirstEnd, DateTimeUtil.DayMask.AbsoluteDate, 3f);
            FirstStart = new DateTime(2017,7, 15,  14, 50, 09);
            // This window runs seven days, from 14:50:09 on the first date to 14:51:04 a week
            // later, overlapping the entries around it.
            FirstEnd = new DateTime(2017,7, 22,  14, 51, 04);
            AddAnim("CrepeCollee", FirstStart, FirstEnd, DateTimeUtil.DayMask.AbsoluteDate, 1);

            DateTime    ManuFirstAppear = new DateTime(2017, 7, 22, 14, 50, 02);
            FirstStart = ManuFirstAppear;
            FirstEnd = FirstStart + new TimeSpan(00, 1, 0);
            AddAnim("Manu-Porte", FirstStart, FirstEnd, DateTimeUtil.DayMask.AbsoluteDate);
            // Shares its start with the door entry but lasts ten minutes, overlapping the two
            // entries that follow.
            AddAnim("Juju-Write", ManuFirstAppear, ManuFirstAppear + new TimeSpan(00, 10, 0), DateTimeUtil.DayMask.AbsoluteDate);
            FirstStart = FirstEnd;
            FirstEnd = FirstStart + new TimeSpan(0,00,02);
            AddAnim("Manu-Arrive", FirstStart, FirstEnd, DateTimeUtil.DayMask.AbsoluteDate, 2);
            FirstStart = FirstEnd;
            FirstEnd = FirstStart + new TimeSpan(0,00,10);
            AddAnim("Manu-Crepe", FirstStart, FirstEnd, DateTimeUtil.DayMask.AbsoluteDate, 10);

            DateTime start = new DateTime(1,1,1,14,30,0);
            DateTime end = new DateTime(1, 1, 1, 15, 30, 0);
            // Runs daily from 14:30 to 15:30, overlapping the weekend entries in that window.
            AddAnim("Flower", start, end, DateTimeUtil.DayMask.EveryDay, 10);
        }

        /// <summary>
        /// Every entry ends up here, and -1 is passed as the period when the caller gives none.
        /// </summary>
        private void AddAnim(JojoAnimProto _Proto, DateTime _TimeStart, DateTime _TimeEnd, DateTimeUtil.DayMask _DayMask, float _Period = -1) {
            m_LAnim.Add(new JojoAnimInstance(_Proto, _TimeStart, _TimeEnd, _DayMask, _Period));
        }

        /// <summary>
        /// Wraps a plain JojoAnimProto built from the name string.
        /// </summary>
        private void AddAnim(string _ProtoName, DateTime _TimeStart, DateTime _TimeEnd, DateTimeUtil.DayMask _DayMask, float _Period = -1) {
            AddAnim(new JojoAnimProto(_ProtoName), _TimeStart, _TimeEnd, _DayMask, _Period);
        }
        
    }

}
