/*
 * Final GA stage: it hands each event to the GA client through the submit extension and returns
 * unit. The explicit void interface method lets the same object serve stages that expect no
 * result.
 */
using com.beltelor.GoogleAnalytics;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using JetBrains.Annotations;

namespace com.beltelor.LORVARELGame.Analytics {
  public class LORVARELAnalyticsGAReporter : 
    LORVARELAnalyticsPipelineStage<IConvertableToGA, Unit>, LORVARELAnalyticsPipelineStage<IConvertableToGA> {
    public readonly IGAClient gaClient;

    public LORVARELAnalyticsGAReporter(IGAClient gaClient) { this.gaClient = gaClient; }
    
    public Unit report(IConvertableToGA data) {
      data.submit(gaClient);
      return F.unit;
    }

    void LORVARELAnalyticsPipelineStage<IConvertableToGA>.report(IConvertableToGA data) => report(data);
  }
}
