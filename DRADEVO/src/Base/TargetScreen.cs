/*
 * Three screen targets; MainScreen and ManagerScreen are aliases of Front and Back.
 */
namespace DRADEVO.Base
{
	public enum TargetScreen { Front, Back, Both, MainScreen = Front, ManagerScreen = Back };
}
