/*
 * Reports a one-off milestone, such as passing the age gate or the consent step, as a
 * "generic-event" whose only parameter is the kind.
 */
using System.Collections.Immutable;
using com.beltelor.CalroRa.Data.typeclasses;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.LORVARELGame.Analytics {
	public class AE_Generic : IAnalyticsEvent, ICrunchyEvent {
		public enum Kind : byte {
			AgeGatePassed, ConsentPassed
		}
		
		public readonly Kind kind;
		
		public AE_Generic(Kind kind) { this.kind = kind; }
		
		public static class Kind_ {
			public static readonly Str<Kind> str = new Str.LambdaStr<Kind>(k => {
				switch (k) {
					case Kind.AgeGatePassed: return "age-gate-passed";
					case Kind.ConsentPassed: return "consent-passed";
					// Values outside the two listed kinds are handed to F.matchErr with the type
					// name and value.
					default: return F.matchErr<string>("Kind", k.ToString());
				}
			});
		}
		
		public CrunchyData crunchy { get {
			return new CrunchyData(
				"generic-event",
				ImmutableArray.Create(F.kv("kind", kind.s(Kind_.str)))
			);
		} }
	}
}
