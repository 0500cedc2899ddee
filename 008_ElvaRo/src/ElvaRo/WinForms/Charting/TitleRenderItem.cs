// TitleRenderItem (first commit: the item type of ViewRoundBase's title lists and LanneRen.cs:544, declared in no part) is the
// core's text batch item: 016 ViewRoundBase declares the same two lists (m_listRoundAxisTitles/m_listRoundSeriesTitles) as
// List<BatchTextDrawItem>, fills them from the round draw passes and disposes them the same way.
global using TitleRenderItem = ElvaRo.RenderingDefinitions.BatchTextDrawItem;
