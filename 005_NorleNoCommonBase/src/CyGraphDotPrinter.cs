using System;
using System.Text;
using System.Collections.Generic;
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Static class providing a method for printing to dot language. Usefull 
    /// for viewing the graph in Graphviz. 
    /// </summary>
    /// <typeparam name="N">Node data type.</typeparam>
    /// <typeparam name="E">Edge data type.</typeparam>
    public static class CyGraphDotPrinter<N, E>
    {

        /// <summary>
        /// Convenience overload of function below, avoiding optional 
        /// parameters that are not needed.
        /// </summary>
        /// <param name="dst">Where to write the graph.</param>
        /// <param name="g">Graph to write to destination.</param>
        /// <param name="nodeLabels">Mapping from node Id to its label 
        /// (description).</param>
        /// <param name="edgeLabels">Mapping from edge Id to its label 
        /// (description).</param>
        public static void Print(
            TextWriter dst, CyGraph<N, E> g,
            IDictionary<int, string> nodeLabels,
            IDictionary<int, string> edgeLabels
            )
        {
            CyGraphDotPrinter<N, E>.Print( dst, g,
                nodeLabels, edgeLabels, null, null, null );
        }

        /// <summary>
        /// Print the graph to dot language or any other language with similar 
        /// constructs.
        /// </summary>
        /// <param name="dst">Where to write the graph.</param>
        /// <param name="g">Graph to write to destination.</param>
        /// <param name="nodeLabels">Mapping from node Id to its label 
        /// (description).</param>
        /// <param name="edgeLabels">Mapping from edge Id to its label 
        /// (description).</param>
        /// <param name="graphAttr">Zero o more graph attributes (key and 
        /// value).</param>
        /// <param name="nodeAttr">Zero or more node default attributes (key 
        /// and value).</param>
        /// <param name="edgeAttr">Zero or more edge default attributes (key 
        /// and value).</param>
        public static void Print(
            TextWriter dst, CyGraph<N, E> g,
            IDictionary<int, string> nodeLabels,
            IDictionary<int, string> edgeLabels,
            IDictionary<string, string> graphAttr,
            IDictionary<string, string> nodeAttr,
            IDictionary<string, string> edgeAttr
            )
        {
            // Indent step of 4 for each nested attribute block.
            CyPrintStyle style = new CyPrintStyle( 4 );
            string edgeConnector = g.IsDirected ? "->" : "--";

            // Graph type, name and opening brace
            dst.Write( "digraph G\r\n{\r\n" );

            // Graph attributes
            if( graphAttr != null && graphAttr.Count != 0 )
            {
                foreach( KeyValuePair<string, string> pair
                         in graphAttr )
                {
                    style.PrintIndent( dst );

                    dst.WriteLine( "\"{0}\" = \"{1}\"",
                        Escape( pair.Key ), Escape( pair.Value ) );
                }
                dst.WriteLine( );
            }

            // Node defaults
            if( nodeAttr != null && nodeAttr.Count != 0 )
            {
                style.PrintIndent( dst );
                dst.WriteLine( "node [" );
                style.IncrIndent( );
                foreach( KeyValuePair<string, string> pair
                         in nodeAttr )
                {
                    style.PrintIndent( dst );

                    dst.WriteLine( "\"{0}\" = \"{1}\"",
                        Escape( pair.Key ), Escape( pair.Value ) );
                }
                style.DecrIndent( );
                style.PrintIndent( dst );
                dst.WriteLine( "]" );

                dst.WriteLine( );
            }

            // Edge defaults
            if( edgeAttr != null && edgeAttr.Count != 0 )
            {
                style.PrintIndent( dst );
                dst.WriteLine( "edge [" );
                style.IncrIndent( );
                foreach( KeyValuePair<string, string> pair
                         in edgeAttr )
                {
                    style.PrintIndent( dst );

                    dst.WriteLine( "\"{0}\" = \"{1}\"",
                        Escape( pair.Key ), Escape( pair.Value ) );
                }
                style.DecrIndent( );
                style.PrintIndent( dst );
                dst.WriteLine( "]" );

                dst.WriteLine( );
            }

            // Contents
            foreach( CyGraphNode<N, E> node in g.Nodes )
            {
                // A removed node leaves a null slot, which has nothing to print.
                if( node == null )
                {
                    continue;
                }
                string srcLabel;
                // A labeled node prints its escaped label. Without a label it uses "n" plus its
                // Id, so node 7 becomes n7. Both forms are quoted later in the output.
                if( nodeLabels != null && nodeLabels.TryGetValue( node.Id, out srcLabel ) )
                {
                    // Quote
                    srcLabel = Escape( srcLabel );
                }
                else
                {
                    // Raw unquoted
                    srcLabel = "n" + node.Id;
                }


                foreach( CyGraphEdge<N, E> edge in node.OutEdges )
                {
                    // Raw unquoted
                    style.PrintIndent( dst );

                    // In an undirected graph an out-edge can be stored from either end, so the far
                    // end is taken relative to this node.
                    CyGraphNode<N, E> targetNode = edge.GetAdjacentNode( node );

                    string dstLabel;
                    if( nodeLabels != null
                        && nodeLabels.TryGetValue( targetNode.Id, out dstLabel ) )
                    {
                        // Quote
                        dstLabel = Escape( dstLabel );
                    }
                    else
                    {
                        // Raw unquoted
                        dstLabel = "n" + targetNode.Id;
                    }

                    string eLabel;
                    if( edgeLabels != null
                        && edgeLabels.TryGetValue( edge.Id, out eLabel ) )
                    {
                        // Quote
                        eLabel = Escape( eLabel );
                    }
                    else
                    {
                        eLabel = null;
                    }

                    dst.Write( "\"{0}\" {1} \"{2}\"", srcLabel,
                        edgeConnector, dstLabel );

                    if( eLabel != null )
                    {
                        dst.WriteLine( " [ label = \"{0}\" ]", eLabel );
                    }
                    else
                    {
                        dst.WriteLine( );
                    }
                }

                // A node with no out-edges is still written on its own line so it appears in the
                // graph; without this, isolated nodes would be dropped.
                if( node.OutEdges.Count == 0 )
                {
                    style.PrintIndent( dst );
                    dst.WriteLine( "\"{0}\"", srcLabel );
                }
            }

            // Closing brace
            dst.WriteLine( "}" );

            dst.WriteLine( );
        }

        /// <summary>
        /// Escapes backslashes before quotes so the added backslashes are not doubled again. For
        /// example, a"b becomes a\"b.
        /// </summary>
        private static string Escape( string token )
        {
            if( string.IsNullOrEmpty( token ) )
            {
                // A null or empty token becomes "", which ends up as """" inside the surrounding
                // quotes.
                return "\"\"";
            }

            var sb = new StringBuilder( token );
            return sb.Replace( "\\", "\\\\" ).Replace( "\"", "\\\"" ).ToString( );
        }

    }
}
