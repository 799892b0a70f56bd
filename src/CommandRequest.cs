/// <summary>
/// Holds one command: a method name and up to five string parameters, all defaulting to empty.
/// </summary>
public class CommandRequest
{
    public string method { get; set; } = "";
    public string param1 { get; set; } = "";
    public string param2 { get; set; } = "";
    public string param3 { get; set; } = "";
    public string param4 { get; set; } = "";
    public string param5 { get; set; } = "";



}
