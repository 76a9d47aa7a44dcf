/*
 * Picks one of several weighted values. A single draw in [0,1) is walked through the items, and
 * each proportion is subtracted until the draw falls inside one.
 */
using System;
using System.Collections.Generic;

public class ProportionValue<T> {
	
	public double Proportion { get; set; }
	public T Value { get; set; }
	
}

public static class ProportionValue {
	static Random random = new Random();
	
	public static ProportionValue<T> Create<T>(double proportion, T value) {
		return new ProportionValue<T> { Proportion = proportion, Value = value };
	}
	
	public static T ChooseByRandom<T>(this IEnumerable<ProportionValue<T>> collection) {
		
		var rnd = random.NextDouble();
		foreach (var el in collection) {
			
			// Example: weights 0.2, 0.5 and 0.3 with a draw of 0.6 skip the first item (0.6
			// becomes 0.4) and return the second.
			if (rnd < el.Proportion) {
				return el.Value;
			}
			rnd -= el.Proportion;
			
		}
		throw new InvalidOperationException("The proportions in the collection do not add up to 1.");
		
	}
	
}
