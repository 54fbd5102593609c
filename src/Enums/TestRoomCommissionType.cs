/*
 * Commission kinds; commissions and catalog test items each carry one.
 */
namespace Zalvotia.Ics.TestRoomGalsario.Enums;

/// <summary>
/// 委托单类型
/// </summary>
public enum TestRoomCommissionType
{
    CzjgjwlgcZdjcqk,
    钢筋接头极限抗拉强度,
    钢筋原材料检测,
    钢绞线拉力试验
}
