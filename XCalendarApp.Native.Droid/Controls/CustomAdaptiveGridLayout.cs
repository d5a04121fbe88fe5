using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Controls
{
    /// <summary>
    /// Grid with one definition for portrait and one for landscape. Each view gets a cell range
    /// for both; on measuring, the grid switches to the definition and ranges of the current
    /// orientation, so it adapts when the device turns without being rebuilt.
    /// </summary>
    public class CustomAdaptiveGridLayout : CustomGridLayout
    {
        public class Definition
        {
            public ColumnDefinition[] ColumnDefinitions;
            public RowDefinition[] RowDefinitions;
        }

        /// <summary>
        /// A cell range as CustomGridLayout.AddViewInGrid takes it: row before column.
        /// </summary>
        public class AdaptivePosition
        {
            public short Row;
            public short Column;
            public short RowSpan;
            public short ColumnSpan;
            public ViewMargin Margin;

            public AdaptivePosition(short row, short column, short rowSpan, short columnSpan, ViewMargin marginDef)
            {
                Row = row;
                Column = column;
                RowSpan = rowSpan;
                ColumnSpan = columnSpan;
                Margin = marginDef;
            }
        }

        public class AdaptivePositions
        {
            public AdaptivePosition Portrait;
            public AdaptivePosition Landscape;
        }

        private Definition portraitDefinition;
        private Definition landscapeDefinition;
        private bool isLandscape;
        private Dictionary<View, AdaptivePositions> adaptivePositions = new Dictionary<View, AdaptivePositions>();

        public CustomAdaptiveGridLayout(Context context, Definition portraitDefinition, Definition landscapeDefinition)
            : base(context)
        {
            this.portraitDefinition = portraitDefinition;
            this.landscapeDefinition = landscapeDefinition;

            isLandscape = IsLandscape();
            var definition = isLandscape ? landscapeDefinition : portraitDefinition;
            SetDefinitions(definition.RowDefinitions, definition.ColumnDefinitions);
        }

        public void AddViewInGrid(View view, AdaptivePositions positions)
        {
            adaptivePositions.Add(view, positions);

            var position = isLandscape ? positions.Landscape : positions.Portrait;
            AddViewInGrid(view, position.Row, position.Column, position.RowSpan, position.ColumnSpan, position.Margin);
        }

        private bool IsLandscape()
        {
            return Context.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The orientation can change while the view lives (the activity handles orientation
            // changes itself), so it is checked on every measure.
            var landscape = IsLandscape();
            if (landscape != isLandscape)
            {
                isLandscape = landscape;

                // The definitions are set before the positions, which are checked against them.
                var definition = isLandscape ? landscapeDefinition : portraitDefinition;
                SetDefinitions(definition.RowDefinitions, definition.ColumnDefinitions);

                foreach (var kv in adaptivePositions)
                {
                    var position = isLandscape ? kv.Value.Landscape : kv.Value.Portrait;
                    SetViewPosition(kv.Key, position.Row, position.Column, position.RowSpan, position.ColumnSpan, position.Margin);
                }
            }

            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }
    }
}
