/*
 * Visitor-style contract for turning a tool graph into some output. Each kind of node has its own
 * Render method, which receives that node's settings as plain values. These run from the tool
 * document, its pages and its views down to single controls, chart items and help entries.
 * BeginChildren and EndChildren bracket the calls made for a node's children, so nesting is
 * carried by call order, not by parameters. Placed controls take a Location, a Size and an
 * isShared flag. Child items such as bars, plots, thresholds, data points, switchable panels and
 * columns take none of these.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Obtanix.DataAccess;
using Obtanix.Localize;
using Obtanix.ToolKit.ImageRepresentations;
using Obtanix.ToolKit.Tool.Threshold;

namespace Obtanix.ToolKit.ToolGraph
{
using Obtanix.ToolKit.Tool;

public interface IGraphRenderer
{
    /// <summary>
    /// Opens a nested level for the node just rendered; each call needs a matching EndChildren so
    /// that nesting stays balanced.
    /// </summary>
    void BeginChildren();
    void EndChildren();

    /// <summary>
    /// Tool-level settings: name, version and description as localized text, a help file name, and
    /// two home page flags.
    /// </summary>
    void RenderToolDocument(
        LocalizedString toolName,
        LocalizedString version,
        LocalizedString description,
        string helpFileName,
        bool hideHomePage,
        bool showPropsOnHomePage);

    /// <summary>
    /// A page carries a Guid; RenderNavigationButton and RenderPagesVisibilityConfiguration also
    /// refer to pages by Guid.
    /// </summary>
    void RenderPage(
        LocalizedString name,
        Guid guid,
        bool isShared);

    /// <summary>
    /// Online and settings views share one shape: a name, a shared flag and the device applications
    /// they apply to.
    /// </summary>
    void RenderOnlineView(
        LocalizedString name,
        bool isShared,
        DeviceApplications deviceApplications);

    void RenderSettingsView(
        LocalizedString name,
        bool isShared,
        DeviceApplications deviceApplications);

    void RenderParameterGroup(
        LocalizedString title,
        bool showRightSeparator,
        Point location,
        Size size,
        bool isShared);

    /// <summary>
    /// Takes a parameter name, a key-to-panel map, a default panel name and an else key; each panel
    /// itself is described through RenderSwitchablePanel, which receives only a name.
    /// </summary>
    void RenderSwitchablePanelView(
        ToolParameterName toolParameterName,
        Dictionary<string, SwitchablePanel> panelMapping,
        string defaultPanelName,
        string elsePanelKey,
        bool updateContinuously,
        Point location,
        Size size,
        bool isShared);

    void RenderSwitchablePanel(string name);

    /// <summary>
    /// Checkbox and LED row both take reverseLogic for their boolean parameter; the LED row adds
    /// separate colors for the true and false states.
    /// </summary>
    void RenderCheckBox(
        ToolParameterName toolParameterName,
        LocalizedString identifier,
        bool reverseLogic,
        bool updateContinuously,
        Point location,
        Size size,
        bool isShared);

    void RenderLedRow(
        ToolParameterName toolParameterName,
        LocalizedString identifier,
        bool reverseLogic,
        Color trueColor,
        Color falseColor,
        bool updateContinuously,
        Point location,
        Size size,
        bool isShared);

    /// <summary>
    /// Increment sizes are unsigned percentages, so negative steps cannot be expressed; the two
    /// allow flags enable each step kind apart from its size.
    /// </summary>
    void RenderNumericView(
        ToolParameterName toolParameterName,
        LocalizedString identifier,
        NumberFormat numberFormat,
        LocalizedString units,
        bool allowFastIncrement,
        bool allowSlowIncrement,
        uint fastIncrementPercentage,
        uint slowIncrementPercentage,
        bool readOnly,
        int tabIndex,
        bool updateContinuously,
        Point location,
        Size size,
        bool isShared);

    void RenderEnumerationRow(
        ToolParameterName toolParameterName,
        LocalizedString identifier,
        LocalizedString units,
        bool readOnly,
        bool updateContinuously,
        Point location,
        Size size,
        bool isShared);

    void RenderStringRow(
        ToolParameterName toolParameterName,
        LocalizedString identifier,
        bool readOnly,
        bool updateContinuously,
        Point location,
        Size size,
        bool isShared);

    /// <summary>
    /// A one-dimensional array has a single label, format and units, plus a highlight color.
    /// </summary>
    void RenderArray1D(
        ToolParameterName toolParameterName,
        LocalizedString Label,
        NumberFormat numberFormat,
        LocalizedString units,
        bool updateContinuously,
        Color highlightColor,
        Point location,
        Size size,
        bool isShared);

    /// <summary>
    /// The index and the output each carry their own label, number format, units and
    /// continuous-update flag; isRangeIndexing is a separate flag.
    /// </summary>
    void RenderLookupTable2D(
        ToolParameterName toolParameterName,
        LocalizedString indexLabel,
        NumberFormat indexNumberFormat,
        LocalizedString indexUnits,
        bool updateIndexContinuously,
        LocalizedString outputLabel,
        NumberFormat outputNumberFormat,
        LocalizedString outputUnits,
        bool updateOutputContinuously,
        Color highlightColor,
        bool isRangeIndexing,
        Point location,
        Size size,
        bool isShared);

    /// <summary>
    /// Same shape as the 2D table, but with separate horizontal and vertical index settings ahead
    /// of the output settings.
    /// </summary>
    void RenderLookupTable3D(
        ToolParameterName toolParameterName,
        LocalizedString horizontalIndexLabel,
        NumberFormat horizontalIndexNumberFormat,
        LocalizedString horizontalIndexUnits,
        bool updateHorizontalIndexContinuously,
        LocalizedString verticalIndexLabel,
        NumberFormat verticalIndexNumberFormat,
        LocalizedString verticalIndexUnits,
        bool updateVerticalIndexContinuously,
        LocalizedString outputLabel,
        NumberFormat outputNumberFormat,
        LocalizedString outputUnits,
        bool updateOutputContinuously,
        Color highlightColor,
        bool isRangeIndexing,
        Point location,
        Size size,
        bool isShared);

    /// <summary>
    /// Axis limits come as value source descriptors, not plain numbers; the grids are integers.
    /// Each bar is described separately through RenderBar with a parameter name and label.
    /// </summary>
    void RenderBarChart(
        LocalizedString chartTitle,
        Color barColor,
        NumberFormat numberFormat,
        LocalizedString gridAxisTitle,
        LocalizedString parameterNameAxisTitle,
        DoubleValueSourceDescriptor lowValue,
        DoubleValueSourceDescriptor highValue,
        int minorGrid,
        int majorGrid,
        ChartOrientation orientation,
        bool displayChartValues,
        Point location,
        Size size,
        bool isShared);

    void RenderBar(
        ToolParameterName toolParameterName,
        LocalizedString label);

    /// <summary>
    /// Threshold and reference line values arrive as strings and updateContinuously is nullable, so
    /// an implementation must handle an unspecified update mode.
    /// </summary>
    void RenderThreshold(
        string value,
        LocalizedString label,
        ThresholdLineColor lineColor,
        Color aboveColor,
        bool? updateContinuously);

    void RenderReferenceLine(
        string value,
        LocalizedString label,
        Color lineColor,
        bool? updateContinuously);

    /// <summary>
    /// sampleRate is an int, while the visible span and capacity are TimeSpans; legendHeight is
    /// nullable. Each plotted parameter is described through RenderPlot.
    /// </summary>
    void RenderTrendChart(
        int sampleRate,
        TimeSpan timeSpan,
        TimeSpan capacity,
        string dataLogFileName,
        int? legendHeight,
        Point location,
        Size size,
        bool isShared);

    /// <summary>
    /// Each plot has its own color and scale: an autoScale flag beside explicit float scaleLow and
    /// scaleHigh bounds.
    /// </summary>
    void RenderPlot(
        ToolParameterName toolParameterName,
        LocalizedString label,
        LocalizedString units,
        Color color,
        bool autoScale,
        float scaleLow,
        float scaleHigh,
        bool showSamples);

    /// <summary>
    /// Minimum and maximum come as value source descriptors; multiplier and the needle and sweep
    /// colors are plain values.
    /// </summary>
    void RenderRoundGauge(
        ToolParameterName toolParameterName,
        LocalizedString identifier,
        DoubleValueSourceDescriptor minimumValue,
        DoubleValueSourceDescriptor maximumValue,
        float multiplier,
        NumberFormat numberFormat,
        LocalizedString units,
        Color needleColor,
        Color sweepColor,
        Point location,
        Size size,
        bool isShared);

    /// <summary>
    /// An XY chart has only a title and placement; its series and points come through
    /// RenderDataSeries and RenderDataPoint, where each coordinate is a value source descriptor.
    /// </summary>
    void RenderXYChart(
        LocalizedString title,
        Point location,
        Size size,
        bool isShared);

    void RenderDataSeries(
        LocalizedString name);

    void RenderDataPoint(
        DoubleValueSourceDescriptor xValue,
        DoubleValueSourceDescriptor yValue);

    /// <summary>
    /// Button renderers share text, button and text colors, an image and a font size; the function
    /// button also takes a confirmation message.
    /// </summary>
    void RenderFunctionButton(
        ToolParameterName toolParameterName,
        LocalizedString buttonText,
        Color buttonColor,
        Color textColor,
        SerializableImage image,
        float fontSize,
        Point location,
        Size size,
        bool isShared,
        LocalizedFunctionConfirmationMessage ConfirmationMessage);

    /// <summary>
    /// The toggle button has every text, color and image setting in a false-state and a true-state
    /// form, and also takes reverseLogic.
    /// </summary>
    void RenderToggleButton(
        ToolParameterName toolParameterName,
        bool reverseLogic,
        LocalizedString falseText,
        LocalizedString trueText,
        Color falseTextColor,
        Color trueTextColor,
        Color falseButtonColor,
        Color trueButtonColor,
        SerializableImage falseImage,
        SerializableImage trueImage,
        float fontSize,
        bool updateContinuously,
        Point location,
        Size size,
        bool isShared);

    void RenderMomentaryButton(
        ToolParameterName toolParameterName,
        LocalizedString buttonText,
        Color buttonColor,
        Color textColor,
        SerializableImage image,
        float fontSize,
        Point location,
        Size size,
        bool isShared);

    /// <summary>
    /// A navigation button targets a page by Guid; an offline editor button targets a device name
    /// and has an editor title; a run button holds a command and its arguments.
    /// </summary>
    void RenderNavigationButton(
        LocalizedString buttonText,
        Guid guid,
        Color buttonColor,
        Color textColor,
        SerializableImage image,
        float fontSize,
        Point location,
        Size size,
        bool isShared);

    void RenderOfflineEditorButton(
        LocalizedString buttonText,
        DeviceName deviceName,
        Color buttonColor,
        Color textColor,
        SerializableImage image,
        float fontSize,
        Point location,
        Size size,
        bool isShared,
        LocalizedString editorTitle);

    void RenderRunButton(
        string command,
        string commandArguments,
        LocalizedString buttonText,
        Color buttonColor,
        Color textColor,
        SerializableImage image,
        float fontSize,
        Point location,
        Size size,
        bool isShared);

    /// <summary>
    /// Takes a key-to-image map plus a separate elseImage.
    /// </summary>
    void RenderToolKitImagePanel(
        ToolParameterName toolParameterName,
        Dictionary<string, SerializableImage> images,
        SerializableImage elseImage,
        bool updateContinuously,
        Point location,
        Size size,
        bool isShared);

    void RenderStaticImage(
        SerializableImage image,
        Point location,
        Size size,
        bool isShared);

    void RenderToolLabel(
        LocalizedString text,
        ToolLabelDescriptor.TextDir textDirection,
        StringTrimming textTrimming,
        OrientableLabel.StringFormats textFormat,
        ContentAlignment textAlign,
        float fontSize,
        FontStyle fontStyle,
        Point location,
        Size size,
        bool isShared);

    /// <summary>
    /// The event status view takes only its parameter and its placement; its columns come through
    /// RenderEventStatusColumn with a name, header text, width and visibility.
    /// </summary>
    void RenderEventStatus(
        ToolParameterName toolParameterName,
        Point location,
        Size size,
        bool isShared);

    void RenderEventStatusColumn(
        string name,
        LocalizedString headerText,
        int width,
        bool visible);

    /// <summary>
    /// The logic manager carries separate text and units for its delay-on and delay-off fields.
    /// </summary>
    void RenderLogicManager(
        ToolParameterName toolParameterName,
        LocalizedString title,
        LocalizedString delayOffText,
        LocalizedString delayOffUnits,
        LocalizedString delayOnText,
        LocalizedString delayOnUnits,
        bool showRightSeparator,
        bool updateContinuously,
        Point location,
        Size size,
        bool isShared);

    void RenderToolPropertiesPanel(
        Point location,
        Size size,
        bool isShared);

    /// <summary>
    /// Visibility maps are keyed by page Guid; getPageName lets the renderer turn that Guid into
    /// the page's localized name.
    /// </summary>
    void RenderPagesVisibilityConfiguration(
        ToolParameterName toolParameterName,
        bool updateContinuously,
        Dictionary<Guid, PageVisibilityMap> pageVisibilityMaps,
        Func<Guid, LocalizedString> getPageName);

    void RenderBufferedEditingPanel(
        LocalizedString title,
        Point location,
        Size size,
        bool isShared);

    /// <summary>
    /// Date and time formats are plain strings; identifierPosition uses the enum from
    /// ToolControlViewModelBase.
    /// </summary>
    void RenderDateTimeView(
        ToolParameterName toolParameterName,
        LocalizedString identifier,
        string dateFormat,
        string timeFormat,
        ToolControlViewModelBase.IdentifierPosition identifierPosition,
        bool readOnly,
        bool updateContinuously,
        Point location,
        Size size,
        bool isShared);

    void RenderHelpButton(
        bool showBorder,
        Point location,
        Size size,
        bool isShared);

    /// <summary>
    /// The three help descriptor kinds each have their own method, which takes the whole descriptor
    /// object.
    /// </summary>
    void RenderHelpInformationDescriptor(
        HelpInformationDescriptor helpInformationDescriptor);

    void RenderSidHelpInformationDescriptor(
        SidHelpInformationDescriptor helpInformationDescriptor);

    void RenderEventHelpInformationDescriptor(
        EventHelpInformationDescriptor helpInformationDescriptor);

    /// <summary>
    /// Fallback that takes the raw Node, for controls no specific Render method describes.
    /// </summary>
    void RenderUnsupportedControl(Node control);
}
}
