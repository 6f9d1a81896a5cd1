using System;

namespace ValreRix.Configurator
{
				[AttributeUsage(AttributeTargets.Property, AllowMultiple=false, Inherited=true)]
				public class DisplayModeAttribute: Attribute
				{
								// The mode(s) this attribute is set for
								private readonly string mode;
				
								// Constructor. Takes a comma separated list of modes
								public DisplayModeAttribute(string mode)
								{
												// Null becomes empty so Match never needs null
												// checks.
												this.mode = mode == null ? "" : mode;
								}
				
								// Match the attribute with an object
								public override bool Match(object obj)
								{
												var dma = obj as DisplayModeAttribute;
												if(dma == null)
																// Unexpected type
																return false;
												
												// Handle both ways
												if(dma.mode == this.mode)
																return true;
												
												// Only one side may be a list; two lists match only
												// when identical, so "a,b" never matches "b,a".
												// Entries are not trimmed.
												if(this.mode.IndexOf(',') >= 0)
												{
																if(System.Array.IndexOf(this.mode.Split(','), dma.mode) >= 0)
																				return true;
												}
												
												else
												{
																if(dma.mode.IndexOf(',') >= 0 && System.Array.IndexOf(dma.mode.Split(','), this.mode) >= 0)
																	return true;
												}
												return false;
								}
				}
}
