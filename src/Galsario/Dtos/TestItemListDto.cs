/*
 * Names one test item and holds its classification rows, nested under each report sample entry.
 */
using System;
using System.Collections.Generic;

namespace Zalvotia.Ics.TestRoomGalsario.Galsario.Dtos;

[Serializable]
public class TestItemListDto
{
    public string TestItemName { get; set; }
    public List<TestClassificationListDto> TestClassificationList { get; set; }
}
