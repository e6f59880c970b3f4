/*
 * Fills the zone info panel with the name, the resources with a plus prefix, and the research as a
 * rounded percentage; for example, 0.25 becomes "Technology: +25%".
 */
using UnityEngine;

public class UIMapInfoBar : UIContainer
{
    private const string RESOURCES_FORMAT = "Resources: +{0}";
    private const string RESEARCH_FORMAT = "Technology: +{0}%";

    public UIText zoneLabel;
    public UIText resourcesLabel;
    public UIText researchLabel;
    public UIForcesBar forceBar;

    public void SetParams(string zoneName, int resources, float research)
    {
        zoneLabel.text = zoneName;
        resourcesLabel.text = string.Format(RESOURCES_FORMAT, resources);
        researchLabel.text = string.Format(RESEARCH_FORMAT, Mathf.RoundToInt(100 * research));
    }
}
