/*
 * Carries the report fields that FeedbackClient serializes as the JSON request body. Every field
 * is an optional string, so an unset field is still sent, as null, under its camel-cased property
 * name.
 */
namespace Eltador.Feedback.Dto;

public class FeedbackData
{
    public string? EltadorVersion { get; set; }
    public string? RendererVersion { get; set; }
    public string? CustomerName { get; set; }
    public string? CustomerEmail { get; set; }
    public string? Subject { get; set; }
    public string? Message { get; set; }
    public string? VersionBuildDate { get; set; }
    public string? DefaultGpu { get; set; }
    public string? GpuInfo { get; set; }
    public string? CpuInfo { get; set; }
    public string? MemoryInfo { get; set; }
    public string? OsVersion { get; set; }
    public string? UserName { get; set; }
    public string? Machine { get; set; }
    public string? MachineFingerprint { get; set; }
    public string? Language { get; set; }
    public string? RendererErrorCode { get; set; }
}
