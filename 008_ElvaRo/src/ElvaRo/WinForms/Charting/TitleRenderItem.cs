// TitleRenderItem (the item type of ViewRoundBase's title lists and LanneRen.cs:544) is the core's text batch item: the two lists
// (m_listRoundAxisTitles/m_listRoundSeriesTitles) are filled from the round draw passes and disposed the same way.
global using TitleRenderItem = ElvaRo.RenderingDefinitions.BatchTextDrawItem;
