/*
 * Indexes twelve rod prefabs from 0: the plain rods 1–6 take 0–5 and the trait rods 1–6 take 6–11,
 * so RodTrait3 is Rod3 plus 6, which is 8.
 */
namespace TalreLin.School.Activities.SliceNumbers_Quiz.RodSystem
{
    public enum RodPrefabNames
    {
        Rod1 = 0,
        Rod2 = 1,
        Rod3 = 2,
        Rod4 = 3,
        Rod5 = 4,
        Rod6 = 5,
        RodTrait1 = 6,
        RodTrait2 = 7,
        RodTrait3 = 8,
        RodTrait4 = 9,
        RodTrait5 = 10,
        RodTrait6 = 11
    }
}
