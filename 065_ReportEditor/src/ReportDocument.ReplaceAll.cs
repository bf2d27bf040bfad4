/*
 * Replaces every occurrence of a string throughout a flow-document block tree by recursing from a
 * block into its children. Paragraph inlines are handled by kind. A Run's own text is replaced
 * directly. The Runs at the start of a Span are joined and, on a match, passed to
 * replaceRunMultiline. Figures recurse into their blocks, and an InlineUIContainer checks the Run
 * returned by FindNextRun. Lists and tables recurse into item and cell blocks, and other block
 * kinds are left unchanged.
 */
using System;
using System.Linq;
using System.Windows.Documents;
using Editors;
using Kernel.Tag;

namespace ReportEditor {
    /// <summary>
    /// REport document
    /// </summary>
    public partial class ReportDocument : AbstractDocument, IReferencedObject {

    #region -- search + replace

        /// <summary>
        /// Matching is ordinal and case-sensitive, as string.Contains and string.Replace are.
        /// </summary>
        public void ReplaceAllInBlock( Block oBlock, string input, string replacement ) {
            if ( oBlock is Paragraph) {

                Paragraph pg = oBlock as Paragraph;

                string s = null;
                Run r = null;

                Inline item = null;
                Run run = null;

                for ( int inlineIndex = 0; inlineIndex < pg.Inlines.Count; inlineIndex++ ) {
                    item = pg.Inlines.ElementAt( inlineIndex );

                    if ( item is Run ) {
                        run = item as Run;
                        // Each Run is tested alone, so a match split across two sibling Runs of
                        // the paragraph is not found here.
                        if ( run.Text.Contains( input ) ) {
                            run.Text = run.Text.Replace( input, replacement );
                        }
                    } else {
                        // Span and others
                        if ( item is Span ) {
                            Span span = item as Span;

                            r = span.Inlines.FirstInline as Run;
                            // Joins the Span's leading Runs so a match crossing them is seen: Runs
                            // "Hel" and "lo" give "Hello", which matches input "Hello" though
                            // neither Run does. Joining stops at the first child that is not a
                            // Run.
                            s = string.Empty;
                            while ( r != null ) {
                                s += r.Text;
                                r = r.NextInline as Run;
                            }
                            r = null;

                            if ( s.Contains( input ) ) {
                                // The walk left r null, so the first Run is fetched again as the
                                // starting point for replaceRunMultiline.
                                r = span.Inlines.FirstInline as Run;
                                replaceRunMultiline( s, input, replacement, r );
                            }

                        } else if ( item is Figure ) {
                            Figure fig = item as Figure;

                            for ( int gg = 0; gg < fig.Blocks.Count; gg++ ) {
                                ReplaceAllInBlock( fig.Blocks.ElementAt( gg ), input, replacement );
                            }
                        }
                        else if ( item is InlineUIContainer ) {
                            InlineUIContainer inline = item as InlineUIContainer;

                            // Only the Run returned by FindNextRun is searched, not the
                            // container's own content.
                            Run r1 = FindNextRun( inline );
                            if ( r1 != null ) {
                                if ( r1.Text.Contains( input ) ) {
                                    r1.Text = r1.Text.Replace( input, replacement );
                                }
                            }
                        }
                    }
                }
                pg = null;
                item = null;
            }
            else {
                if ( oBlock is List ) {
                    List list = oBlock as List;
                    if ( list != null && list.ListItems.Count > 0 ) {

                        // Each item's blocks go through this same method, so nested lists and
                        // tables inside items are reached too.
                        for ( int i = 0; i < list.ListItems.Count; i++ ) {
                            ListItem li = list.ListItems.ElementAt( i );
                            if ( li.Blocks.Count > 0 ) {
                                for ( int j = 0; j < li.Blocks.Count; j++ ) {
                                    ReplaceAllInBlock( li.Blocks.ElementAt(j), input, replacement );
                                }
                            }
                        }
                    }
                    // Returns so the List is not also tested as a Table.
                    return;
                }

                if ( oBlock is Table ) {
                    Table table = oBlock as Table;

                    // Visits every cell of every row in every row group, recursing into each
                    // cell's blocks.
                    foreach ( TableRowGroup trg in table.RowGroups ) {
                        foreach ( TableRow tr in trg.Rows ) {
                            foreach ( TableCell tc in tr.Cells ) {

                                for ( int p = 0; p < tc.Blocks.Count; p++ ) {
                                    ReplaceAllInBlock( tc.Blocks.ElementAt( p ), input, replacement );
                                }
                            }
                        }
                    }

                }
            }

        }


        #endregion

    }

}
