/*
 * Tile for a single quantity that can be split into equal parts. Each part-count change in
 * ModelVariable runs RefreshFractions. That method caps the count at maxMultiplicator, keeps
 * count−1 divider lines and lays them out in FractionSize steps. A count below 1 instead keeps one
 * divider and raises onInitFractionBracket so a ValueBracket can be attached through
 * SetupFractionBracket. The drag buttons call SetMultiplicatorByButton, which derives a part count
 * from the drag x and may resize the tile.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.WordProblem
{
public class ValueTile : ValueTileBase
{
    public event Action<ValueTile> onInitFractionBracket;

    public OperationMode OperationMode { get; private set; }
    /// <summary>
    /// Multiplying is allowed only while the right resize handle has no linked neighbour.
    /// </summary>
    public bool CanMultiply { get { return resizePointR.LinkedTile == null; } }

    [SerializeField]
    private ShakeText textFraction;
    [SerializeField]
    private Transform fractionParent;
    [SerializeField]
    private GameObject fractionLinePrefab;
    [SerializeField]
    private Image background;

    [SerializeField]
    private Image borderImg;
    [SerializeField]
    private Sprite border, borderPointed;

    [SerializeField]
    private int maxMultiplicator = 12;

    private ValueBracket fractionBracket;
    private List<RectTransform> FractionLines = new List<RectTransform>();

    public override float MinSize
    {
        // While a bracket is attached, the minimum width doubles.
        get { return fractionBracket != null ? defaultMinSize * 2 : defaultMinSize; }
    }

    protected override void Awake()
    {
        base.Awake();
        ModelVar.OnMultiplicatorChange += RefreshFractions;
        CurrentColor = background.color;
    }

    void Start()
    {
        RefreshView();
    }

    public override void RefreshView()
    {
        int? number = ModelVar.ToNumber();

        background.color = CurrentColor;
        // A non-numeric value gets the pointed border.
        borderImg.sprite = (number == null) ? borderPointed : border;

        textName.SetText(ModelVar.Name, true);
        textValue.SetText(ModelVar.ValueVisuel, true);

        // A count of 4 shows "(4 parts)" and a count of 0 shows "(? parts)".
        string fractionText = (ModelVar.Multiplicator == 1) ? ("") : ("(" + ModelVar.MultiplicatorStr + " parts)");
        textFraction.SetText(fractionText, true);
    }

    public override void SetGroup(ValueTileGroup group)
    {
        base.SetGroup(group);

        if (group == null)
            RemoveFractionBracket();
    }
    public override void DestroyObject()
    {
        transform.DOScale(new Vector3(0f, 1f, 1f), 0.1f);
        Destroy(gameObject, 0.1f);
        base.DestroyObject();
    }

    public override void Resize(float sizeX, Vector2 pos, float moveDuration = 0)
    {
        base.Resize(sizeX, pos, moveDuration);
        ResizeFractions(moveDuration);
    }

    private void ResizeFractions(float moveDuration)
    {
        if (ModelVar.Multiplicator > 1)
        {
			for (int i = 0; i < FractionLines.Count; i++)
			{
				// Line i sits at FractionSize × (i+1), so 3 lines land at 1, 2 and 3 part widths.
				FractionLines[i].DOAnchorPos(new Vector2(FractionSize * (i + 1), 0f), moveDuration);
			}
        }

		if(fractionBracket != null)
		{
			// With a count of 0, the bracket is defaultMinSize wide. Its centre is placed at
			// LeftPoint.x + size/2, so it is left-aligned with the tile.
			float bracketSize = (ModelVar.Multiplicator > 0) ? FractionSize : defaultMinSize;
			fractionBracket.Resize(bracketSize, new Vector2(LeftPoint.x + bracketSize / 2, fractionBracket.AnchorPos.y), moveDuration);
		}
    }

    public void SetMultiplicatorByButton(OperationMode mode, float xPos)
    {
		// The "?" state (0) is reset to 1 before a count is derived from the drag.
		if (ModelVar.Multiplicator < 1)
			ModelVar.SetMultiplicator(1);

		this.OperationMode = mode;
        switch (mode)
        {
			case OperationMode.Divide:
				// Width 300 with xPos 100 gives 3.0, so the count becomes 3. xPos 130 gives 2.31,
				// which rounds to 2 but is 0.31 away, so nothing changes.
				int knownNbPiece = Mathf.RoundToInt(SizeDelta.x / xPos);
				if (knownNbPiece > maxMultiplicator)
					break;

				if (Mathf.Abs(SizeDelta.x / xPos - knownNbPiece) < 0.2f)
					{ ModelVar.SetMultiplicator(knownNbPiece); }
				break;

			case OperationMode.Multiple:
				// Width 300 with count 3 gives pieceSize 100. xPos 410 exceeds the 95 threshold,
				// nbPiece is 1, the count becomes 4 and the width 400, and the centre shifts by 50
				// so the left edge stays. xPos 190 gives a count of 2 and a width of 200.
				float pieceSize = (ModelVar.Multiplicator > 1) ? (SizeDelta.x / ModelVar.Multiplicator) : (SizeDelta.x);
				if (Mathf.Abs(xPos - SizeDelta.x) > pieceSize - 5)
				{
					int nbPiece = Mathf.RoundToInt((xPos - SizeDelta.x) / pieceSize);
					if (ModelVar.Multiplicator + nbPiece <= maxMultiplicator && ModelVar.Multiplicator + nbPiece >= 1)
					{
						ModelVar.SetMultiplicator(ModelVar.Multiplicator + nbPiece);
						float resizeOffset = pieceSize * nbPiece;
						Resize(SizeDelta.x + resizeOffset, new Vector2(AnchorPos.x + resizeOffset / 2, AnchorPos.y), 0.1f);
					}
				}
				break;
        }
        // Also called directly because SetMultiplicator fires no callback when the count is
        // unchanged.
        RefreshFractions();
    }

    private void RefreshFractions()
    {
        if (ModelVar.Multiplicator < 1)
        {
            InitFractionBracket();
            return;
        }

        if (ModelVar.Multiplicator > maxMultiplicator)
        {
            // Unsubscribing around the clamp stops setting the cap from re-entering this method.
            ModelVar.OnMultiplicatorChange -= RefreshFractions;
            ModelVar.SetMultiplicator(maxMultiplicator);
            ModelVar.OnMultiplicatorChange += RefreshFractions;
        }

		if (FractionLines.Count >= ModelVar.Multiplicator)
        {
            var rctsToDestroy = new List<RectTransform>();
            for (int i = 0; i < FractionLines.Count; i++)
            {
                if (ModelVar.Multiplicator < 2 || i > ModelVar.Multiplicator - 2)
                {
                    rctsToDestroy.Add(FractionLines[i]);
                }
            }

            foreach (var toDestroy in rctsToDestroy)
            {
                Destroy(toDestroy.gameObject);
                FractionLines.Remove(toDestroy);
            }
        }
		else
		{
			// With 1 line and a count of 4, 2 lines are added to reach 3.
			var toAdd = ModelVar.Multiplicator - FractionLines.Count - 1;
			for (int i = 0; i < toAdd; i++)
			{
				CreateNewFractionLine();
			}
		}

		ResizeFractions(0.1f);
    }

    private void CreateNewFractionLine()
    {
        GameObject go = Instantiate(fractionLinePrefab);
        go.transform.SetParent(fractionParent, false);
        RectTransform rct = go.GetComponent<RectTransform>();
        rct.sizeDelta = new Vector2(2f, SizeDelta.y - 14f);
        rct.anchoredPosition = Vector2.zero;
        FractionLines.Add(rct);
    }

	private void InitFractionBracket()
	{
		// Keeps only the first line, which marks the bracket's edge.
		if (FractionLines.Count > 1)
		{
			var linesToDestroy = new List<RectTransform>(FractionLines);
			for (int i = 1; i < linesToDestroy.Count; i++)
			{
				RectTransform rct = linesToDestroy[i];
				Destroy(rct.gameObject);
				FractionLines.Remove(rct);
			}
		}
		else if (FractionLines.Count < 1)
		{
			CreateNewFractionLine();
		}

		FractionLines[0].DOAnchorPos(new Vector2(defaultMinSize, 0f), 0.1f);
		// Raised only while no bracket is attached, so repeated "?" entries do not request another
		// one.
		if (fractionBracket == null && onInitFractionBracket != null)
            onInitFractionBracket(this);
	}

    public void SetupFractionBracket(ValueBracket bracket)
    {
        fractionBracket = bracket;
        fractionBracket.SetMultTile(this);
    }

    public void RemoveFractionBracket()
    {
        if (fractionBracket == null)
            return;

        fractionBracket.SetMultTile(null);
        fractionBracket = null;

        // A count of 0 is reset to 1 once no bracket is attached.
        if (ModelVar.Multiplicator < 1)
            ModelVar.SetMultiplicator(1);
    }

    public override void ApplyColor(Color _color)
    {
        base.ApplyColor(_color);
        RefreshView();
    }
    
	public override void ShowTileResult(bool show)
	{
		base.ShowTileResult(show);
	}

    public void CheckMultiplicatorAvaible()
    {
        int? nb = ModelVar.ToNumber();
    }
}
}
