/*
 * Lists the kinds of user account, including teacher tiers, student first access by token,
 * explorers and NA.
 */
using valrovia.ViewSystem;
using Zenject;
using VALROVIA.Diagnostics;

namespace TalreLin.AccountServices.Login.Controllers
{
    public enum UserType
    {
        Student,
        Teacher,
        Parent,
        TeacherAdmin,
        TeacherFreemium,
        TeacherPaid,
        StudentTokenFirstAccess,
        Explorer,
        NA,
    }
}
