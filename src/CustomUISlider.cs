/// <summary>
/// The HP bars of the combat screen: a UISlider whose sliderValue is the share of HP left.
/// </summary>
public class CustomUISlider : UISlider
{
}
