/*
 * Runs a quiz step where the player builds a bar model from two generated numbers and then
 * supplies its missing value. ComputeConfig spawns the two numbers and hands them to
 * ModelMgrIntro. When the manager reports a model, the OK button and an equation label appear. OK
 * (ValidModel) freezes the model into an answer slot and drops answer pieces for the addition and
 * subtraction tools. Each answer dropped in the slot is checked: a right one fills the label and
 * shows Next, while a wrong one is destroyed and the pieces are respawned.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Tools.Model;
using TalreLin.School.Core.Valuables.Scripts;
using VALROVIA.Core.Math;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Tools.Soustracteur;
using TalreLin.School.Core.Tools.Additionneur;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Tools.Nums;

namespace TalreLin.School.Activities.NoomModelIntro_Quiz.Scripts
{
  public class ModelIntroGame : ActivityQuizController<ModelIntroConfig>
  {
    [SerializeField] private ModelMgrIntro m_MdlMgr;
    [SerializeField] private GameObject m_RootTools;
    [SerializeField] private Soustracter m_ToolS;
    [SerializeField] private Additionneur m_ToolA;
    [SerializeField] private Touchable m_BTOk;
    [SerializeField] private Touchable m_BTNext;
    /// <summary>
    /// Answer slot created by the last ValidModel; OnNewAnswer compares against its Value, so it
    /// must be set before any answer arrives.
    /// </summary>
    private SlotPointi m_CurrentSlot;
    /// <summary>
    /// The two generated numbers from ComputeConfig, reused by PlopAnswer_LL each time answer
    /// pieces are respawned.
    /// </summary>
    private int m_CurrentValue1;
    private int m_CurrentValue2;

    /// <summary>
    /// When set, every spawned draggable gets this box as m_BornBox; when null, those assignments
    /// are skipped.
    /// </summary>
    public BoxCollider m_BornBox;

    [SerializeField] TextMesh m_EqtDsl;
    /// <summary>
    /// Label of the latest model added; OnRightAnswer replaces its "?" with the answer, so only
    /// this last label is updated.
    /// </summary>
    private TextMesh m_CurrentEqtDsp;

    /// <summary>
    /// The OK and Next handlers are combined with any existing touch handlers rather than replacing
    /// them, and manager events are wired before the base start runs.
    /// </summary>
    protected override void StartInternal()
    {
      this.m_BTOk.m_TouchDown = (System.Action)System.Delegate.Combine(this.m_BTOk.m_TouchDown, new System.Action(ValidModel));
      this.m_BTNext.m_TouchDown = (System.Action)System.Delegate.Combine(this.m_BTNext.m_TouchDown, new System.Action(Next));

      this.m_MdlMgr.m_OnNewModel += AddModel;
      this.m_MdlMgr.m_OnModelDestroyed += RemoveModel;
      base.StartInternal();
    }

    /// <summary>
    /// Shows the model's text 0.15 units below GetMdlPos, parented to the model so it moves with
    /// it; the label is tagged DoNotBounds.
    /// </summary>
    void AddEqtDsp(ModelBase _model) {
      string s = _model.ToString();
      TextMesh label = this.instantiator.InstantiatePrefabForComponent<TextMesh>(m_EqtDsl);
      label.text = s.ToString();
      label.transform.parent = _model.transform;
      label.transform.position = _model.GetMdlPos() + new Vector3(0, -0.15f, 0);
      label.gameObject.tag = "DoNotBounds";
      this.m_CurrentEqtDsp = label;
    }

    /// <summary>
    /// Objects ClearScene destroys: the two numbers, built models and answer slots.
    /// </summary>
    private List<GameObject> m_LGoModel = new List<GameObject>();
    /// <summary>
    /// Answer pieces given to the player, cleared and refilled by PlopAnswer.
    /// </summary>
    private List<GameObject> m_LGoInput = new List<GameObject>();
    public override void ComputeConfig(ModelIntroConfig config)
    {
      base.ComputeConfig(config);

      // Removes the previous question's objects and hides the tools before new numbers are built.
      ClearScene();

      // Each placeholder gets its own draw from the list built from RangeMin to RangeMax; for
      // example, ValueX "1x" with a drawn 3 becomes "13" and parses to 13. int.Parse throws if a
      // template is not a plain integer after replacement.
      List<int> allIntegers = AppUtils.CreateIntList(config.RangeMin, config.RangeMax, 1);
      bool moreThanOneNumber = allIntegers.Count > 1;
      string stringValueX = config.ValueX.Replace("x", AppUtils.GetElt(allIntegers, moreThanOneNumber).ToString());
      string stringValueY = config.ValueY.Replace("y", AppUtils.GetElt(allIntegers, moreThanOneNumber).ToString());

      int valueX = int.Parse(stringValueX);
      int valueY = int.Parse(stringValueY);

      ModelNums M = NumsFactory.CreateNums(instantiator, valueX, "NumsModel") as ModelNums;
      ModelNums N = NumsFactory.CreateNums(instantiator, valueY, "NumsModel") as ModelNums;

      // Only a Dragable touch handler can hold the box, hence the type test.
      if (M.m_Tch != null && M.m_Tch is Dragable && m_BornBox != null)
      {
        (M.m_Tch as Dragable).m_BornBox = m_BornBox;
      }

      if (N.m_Tch != null && N.m_Tch is Dragable && m_BornBox != null)
      {
        (N.m_Tch as Dragable).m_BornBox = m_BornBox;
      }

      // The numbers start mirrored at x = ±2.5 and are registered so the manager can build a model
      // from them.
      M.transform.position = new Vector3(-2.5f, -2f, 0f);
      N.transform.position = new Vector3(2.5f, -2f, 0f);
      m_MdlMgr.RegisterVlb(M.gameObject);
      m_MdlMgr.RegisterVlb(N.gameObject);

      m_LGoModel.Add(M.gameObject);
      m_LGoModel.Add(N.gameObject);

      m_CurrentValue1 = valueX;
      m_CurrentValue2 = valueY;

      // After ClearScene this list holds just the two new numbers, each given a falling animation
      // that ends at its set position.
      for (int i = 0; i < m_LGoModel.Count; i++)
      {

        actionManager.Add(ActionUtils.ActGOFall(m_LGoModel[i], m_LGoModel[i].transform.position, 1,
        Ease.BounceOut));
      }


      // These flags let ModelMgrIntro.ModelIsRight accept only one-column or only two-column
      // models.
      m_MdlMgr.m_Addition = config.Addition;
      m_MdlMgr.m_Soustraction = config.Soustraction;
    }

    private void ClearScene()
    {
      AppUtils.ClearGOList(m_LGoModel);
      AppUtils.ClearGOList(m_LGoInput);
      m_RootTools.SetActive(false);
      m_ToolA.Reset();
      m_ToolS.Reset();
    }

    /// <summary>
    /// Handler for the manager's m_OnNewModel: tracks the model for ClearScene and lets the player
    /// validate it.
    /// </summary>
    private void AddModel(TalreLin.School.Core.Tools.Model.ModelBase _md)
    {
      m_BTOk.gameObject.SetActive(true);
      m_LGoModel.Add(_md.gameObject);
      AddEqtDsp(_md);
    }
    /// <summary>
    /// Handler for m_OnModelDestroyed: hides OK so a removed model cannot be validated.
    /// </summary>
    private void RemoveModel(TalreLin.School.Core.Tools.Model.ModelBase _md)
    {
      m_BTOk.gameObject.SetActive(false);
      m_LGoModel.Remove(_md.gameObject);
    }


    /// <summary>
    /// The manager turns the model's rod into an answer slot; the model then moves to the
    /// bottom-right position computed by RendererAnchor, with y rounded to a whole unit.
    /// </summary>
    public void ValidModel()
    {
      SoundMgr.PlaySoundOnCam("Sounds/ting3");
      m_BTOk.gameObject.SetActive(false);
      m_CurrentSlot = m_MdlMgr.ValidModel();

      ModelBase m = m_MdlMgr.m_CurrentModel;

      var renderAnchor = instantiator.InstantiateComponent<RendererAnchor>(m.gameObject);
      renderAnchor.m_AnchorH = RendererAnchor.AnchorTypeH.DOWN;
      renderAnchor.m_AnchorW = RendererAnchor.AnchorTypeW.RIGHT;
      Vector3 totalpos = renderAnchor.CalculPos();
      totalpos.y = Mathf.RoundToInt(totalpos.y);

      actionManager.Add(new ActionGoTo(m.gameObject, totalpos, 1, Ease.BackOut));

      // Slot answers go to OnNewAnswer, and values computed by the model's m_NSpot are set into
      // the slot; the slot is tracked for ClearScene.
      m_CurrentSlot.m_OnNewAnswerVlb += OnNewAnswer;
      m_LGoModel.Add(m_CurrentSlot.gameObject);

      m.m_NSpot.m_OnCompute += (Ns => m_CurrentSlot.SetAnswer(Ns));
      PlopAnswer_LL();

      m.ComputeBoxCol();
    }

    /// <summary>
    /// Duplicates are ignored; a new input is tracked for clearing and confined to m_BornBox when
    /// it has a Dragable.
    /// </summary>
    public void RegisterGO(GameObject _go)
    {
      if (!m_LGoInput.Contains(_go))
      {
        m_LGoInput.Add(_go);
        var dragable = _go.GetComponentRecu<Dragable>();
        if (dragable != null && m_BornBox != null)
        {
          dragable.m_BornBox = m_BornBox;
        }
      }
    }

    /// <summary>
    /// Restarts the answer phase: the tools are reset, old pieces destroyed and fresh ones spawned.
    /// </summary>
    public void PlopAnswer()
    {
      m_ToolA.Reset();
      m_ToolS.Reset();
      AppUtils.ClearGOList(m_LGoInput);
      PlopAnswer_LL();
    }

    private Nums PlopAnswer_LL(int _value, Vector3 _pos, string _prefab = "Prefab/Nums")
    {
      Nums n = NumsFactory.CreateNums(instantiator, _value, "NumsModel");
      n.transform.position = _pos;
      if (n.m_Tch != null && n.m_Tch is Dragable && m_BornBox != null)
      {
        (n.m_Tch as Dragable).m_BornBox = m_BornBox;
      }
      return n;

    }
    private void PlopAnswer_LL()
    {
      m_RootTools.SetActive(true);

      // Two columns means a subtraction model, so only the larger number is given at x = -4.5 (7
      // for values 3 and 7). Otherwise both are given, the second at -4.5 and the first at 4.5.
      if (m_MdlMgr.m_CurrentModel.LKeys.Count == 2)
      {
        var largerNums = PlopAnswer_LL(Mathf.Max(m_CurrentValue1, m_CurrentValue2), new Vector3(-4.5f,
        0, 0));
        m_LGoInput.Add(largerNums.gameObject);
      }
      else
      {
        var secondNums = PlopAnswer_LL(this.m_CurrentValue2, new Vector3(-4.5f, 0.0f, 0), "Prefab/NumsEat");
        var firstNums = PlopAnswer_LL(this.m_CurrentValue1, new Vector3(4.5f, 0.0f, 0), "Prefab/NumsEat");
        this.m_LGoInput.Add(secondNums.gameObject);
        this.m_LGoInput.Add(firstNums.gameObject);
      }

      // Animates every tracked input, including any added earlier through RegisterGO.
      for (int i = 0; i < m_LGoInput.Count; i++)
      {
        actionManager.Add(ActionUtils.ActGOFall(m_LGoInput[i], m_LGoInput[i].transform.position, 1,
        Ease.BackOut));
      }

    }

    private void OnNewAnswer(ValuableBase _vlb)
    {
      // Answers are judged by value only, against the slot's Value.
      if (_vlb.Value == m_CurrentSlot.Value)
        OnRightAnswer(_vlb);
      else OnWrongAnswer(_vlb);
    }
    private void OnRightAnswer(ValuableBase _vlb)
    {
      // Puts the answer in place of the label's "?", then shows Next and hides and resets the
      // tools.
      m_CurrentEqtDsp.text = m_CurrentEqtDsp.text.Replace("?", _vlb.IntValue.ToString());
      m_BTNext.gameObject.SetActive(true);
      m_RootTools.SetActive(false);
      m_ToolA.Reset();
      m_ToolS.Reset();
    }


    private void OnWrongAnswer(ValuableBase _vlb)
    {
      // Counts an error, destroys the wrong piece and respawns fresh answer pieces.
      TrackError();
      Destroy(_vlb.gameObject);
      SoundMgr.PlaySoundOnCam("Sounds/puuu");
      PlopAnswer();
    }

    public void Next()
    {
      SoundMgr.PlaySoundOnCam("Sounds/ting3");
      // Hiding Next before adding the step makes one tap add one step.
      m_BTNext.gameObject.SetActive(false);
      progressionController.AddStep(m_NextStep, true);
    }

    private void OnLaserDestroy(Nums _vlb)
    {
      if (_vlb == null)
      {
        PlopAnswer();
      }
    }
  }

  /// <summary>
  /// ValueX and ValueY are templates whose "x" and "y" are replaced by drawn numbers; Addition and
  /// Soustraction select which model shapes are accepted.
  /// </summary>
  public class ModelIntroConfig : ActivityQuizConfig
  {
    public string ValueX { get; set; }
    public string ValueY { get; set; }
    public int RangeMin { get; set; }
    public int RangeMax { get; set; }
    public bool Addition { get; set; }
    public bool Soustraction { get; set; }
  }
}
