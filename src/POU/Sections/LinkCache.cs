/*
 * Builds a map from each feeding connection to the set of instruction pins it feeds. Both Add
 * overloads walk an instruction's incoming connections and store each one through Cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Lanvonor.Instructions;

namespace Lanvonor.POU.Sections
{
  internal class LinkCache
  {
    private Dictionary<Connection, HashSet<Connection>> _links = new Dictionary<Connection, HashSet<Connection>>(new ConnectionComparer());
    public Dictionary<Connection, HashSet<Connection>> Links
    {
      get { return _links; }
    }

    public LinkCache()
    {
    }

    /// <summary>
    /// In this overload the instruction side is keyed by localId with an empty pin name.
    /// </summary>
    public bool Add(IInsBase instr, List<ConnectionIn> connectionsIn)
    {
      // A null instruction or a null list counts as nothing to add and returns true.
      if ( instr == null || connectionsIn == null ) {
        return true;
      }

      Connection src = new Connection(instr.localId, String.Empty);

      foreach( ConnectionIn cin in connectionsIn) {
        Connection dest = new Connection(cin);

        // The incoming connection is passed as the key, so it is the feeder, and the instruction
        // is the connection being fed.
        if ( ! Cache( dest, src) ) {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Here each dictionary key is the pin name. For example, key IN gives Connection(localId,
    /// "IN") as the target of that key's incoming connections.
    /// </summary>
    public bool Add(IInsBase instr, Dictionary<string, List<ConnectionIn>> connectionsIn)
    {
      if ( instr == null || connectionsIn == null ) {
        return true;
      }

      Connection src;

      foreach(KeyValuePair<string,List<ConnectionIn>> kv in connectionsIn) {
        src = new Connection(instr.localId, kv.Key);

        foreach( ConnectionIn cin in kv.Value) {
          Connection dest = new Connection(cin);

          if( !Cache(dest, src) ) {
            return false;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// This method sets up the links for what feeds what. The Key to Dictionary is the
    /// feeder. The Set for the Key is the list of those instruction and pins fed by the 
    /// source.
    /// </summary>
    /// <param name="src"></param>
    /// <param name="dest"></param>
    /// <returns></returns>
    private bool Cache(Connection src, Connection dest)
    {

      HashSet<Connection> links = null;

      if ( _links.ContainsKey(src)) {
        links = _links[src];
      }
      else {
        // Uses ConnectionComparer like the outer dictionary, so a repeated feeder/target pair is
        // stored once.
        links = new HashSet<Connection>(new ConnectionComparer());

        _links.Add(src, links);
      }

      if( !links.Contains(dest)) {
        links.Add(dest);
      }

      return true;
    }

    /// <summary>
    /// Writes one "feeder =&gt; fed" line for each pair, in dictionary order.
    /// </summary>
    public string Dump() {
      StringBuilder sb = new StringBuilder();

      foreach( KeyValuePair<Connection, HashSet<Connection>> kv in _links) {

        foreach( Connection con in kv.Value ) {
          sb.AppendFormat("{0} => {1}{2}", kv.Key.ToString(), con.ToString(), Environment.NewLine);
        }
      }

      return sb.ToString();
    }
  }
}
