/// <summary>
/// Chooses between a general word template and one specific word, Template being default.
/// </summary>
public enum WordTemplateMode
{
	Template,
	SpecificWord
}
