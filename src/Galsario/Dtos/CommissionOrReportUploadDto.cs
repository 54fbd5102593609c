/*
 * Carries one file's bytes and name, with a number and a type, for GalsarioApiService's multipart
 * upload.
 */
using System;

namespace Zalvotia.Ics.TestRoomGalsario.Galsario.Dtos;

[Serializable]
public class CommissionOrReportUploadDto
{
    public byte[] FileBytes { get; set; }
    public string FileName { get; set; }
    public string Number { get; set; }
    public int Type { get; set; }
}
