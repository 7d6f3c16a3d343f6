// Stands in for LeanTween's LeanTweenType (the tweening library's ease and loop kinds), with the members
// the callers in src/ name.
public enum LeanTweenType
{
	linear, pingPong,
	easeInCubic, easeOutCubic, easeInOutCubic, easeOutQuint,
	easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
	easeInBack, easeOutBack, easeInOutBack, easeInBounce, easeOutBounce, easeInOutBounce,
	easeInElastic, easeOutElastic
}
