/*
 * Tints an atom's sprite: the serialized colour is applied to the body renderer on Start, and
 * SetColor keeps the stored field and the renderer in step.
 */
using TalreLin.Entities;
using UnityEngine;
namespace TalreLin.School.Activities.Osmose_Sandbox.Entities
{
  public class OsmoAtom : EntityProperty
  {
    [SerializeField]
    SpriteRenderer body;

    [SerializeField]
    Color color;

    public void Start()
    {
      SetColor(color);
    }

    public void SetColor(Color color)
    {
      this.color = color;
      body.color = color;
    }
  }
}
