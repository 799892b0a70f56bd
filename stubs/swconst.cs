// Stand-in for SolidWorks (the host CAD system, not rebuilt here): the constants of
// SolidWorks.Interop.swconst that the command server names, and only those.
namespace SolidWorks.Interop.swconst
{
    public enum swAddComponentConfigOptions_e { swAddComponentConfigOptions_CurrentSelectedConfig = 0 }
    public enum swBodyType_e { swSolidBody = 0 }
    public enum swConfigurationOptions2_e { swConfigOption_LinkToParent = 8 }
    public enum swCosmeticThreadStandard_e { swCosmeticThreadMetric = 1 }
    public enum swDocumentTypes_e { swDocPART = 1, swDocASSEMBLY = 2 }
    public enum swDwgPaperSizes_e { swDwgPaperAsize = 0 }
    public enum swEndConditions_e { swEndCondBlind = 0, swEndCondThroughAll = 1 }
    public enum swFeatureFilletOptions_e { swFeatureFilletUniformRadius = 256 }
    public enum swFilletOptions_e { swFilletOptionsKeepTrim = 1 }
    public enum swInConfigurationOpts_e { swThisConfiguration = 1, swAllConfiguration = 2 }
    public enum swMateAlign_e { swMateAlignANTI_ALIGNED = 1 }
    public enum swMateType_e { swMateCOINCIDENT = 0, swMateCONCENTRIC = 1 }
    public enum swOpenDocOptions_e { swOpenDocOptions_Silent = 1 }
    public enum swParamType_e { swParamTypeDouble = 1 }
    public enum swRefPlaneReferenceConstraints_e { swRefPlaneReferenceConstraint_Distance = 8 }
    public enum swSaveAsOptions_e { swSaveAsOptions_Silent = 1 }
    public enum swSaveAsVersion_e { swSaveAsCurrentVersion = 0 }
    public enum swSetValueInConfiguration_e { swSetValue_InThisConfiguration = 1 }
    public enum swSketchSegments_e { swSketchLINE = 0, swSketchARC = 1, swSketchSPLINE = 3 }
    public enum swSketchSlotCreationType_e { swSketchSlotCreationType_line = 0 }
    public enum swSketchSlotLengthType_e { swSketchSlotLengthType_CenterCenter = 0 }
    public enum swStartConditions_e { swStartSketchPlane = 0, swStartOffset = 3 }
    public enum swTangencyType_e { swTangencyNone = 0 }
    public enum swThinWallType_e { swThinWallOneDirection = 0 }
    public enum swUserPreferenceToggle_e { swInputDimValOnCreate = 10 }
    public enum swWzdFastenerStandards_e { swWzdPlainHoleANSIINCH = 1, swWzdThreadHoleDIN = 2 }
    public enum swWzdGeneralHoleTypes_e { swWzdHole = 1, swWzdTap = 2 }
    public enum swWzdPlainHoleTypes_e { swWzdCounterBore = 0 }
    public enum swWzdThreadHoleTypes_e { swWzdTapped = 0 }
}
